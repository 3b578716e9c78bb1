using System;
using System.IO;
using Autodesk.Revit.UI;

namespace NormeBex
{
    /// <summary>
    /// The drop handler that MainPage hands to the host: when a family of the browser is dropped
    /// on the view, it is loaded into the project and its placement starts.
    /// </summary>
    class FiLoadFamilyFromDrag : IDropHandler
    {
        private FamilyItem m_FamilyItem;
        private FamilyItemInsere m_FamilyItemInsere;

        public FiLoadFamilyFromDrag(FamilyItem familyItem)
        {
            m_FamilyItem = familyItem;
        }

        public FiLoadFamilyFromDrag(FamilyItemInsere familyItemInsere)
        {
            m_FamilyItemInsere = familyItemInsere;
        }

        /// <summary>
        /// A family of a library loads one type, or the chosen type when a type catalogue is beside
        /// it; a family already in the project is placed from its own first type.
        /// </summary>
        public void Execute(UIDocument uidoc, object data)
        {
            if (m_FamilyItemInsere != null)
            {
                try
                {
                    uidoc.PromptForFamilyInstancePlacement(m_FamilyItemInsere.GetPremierType());
                }
                catch (Exception ex)
                {
                    Log.Message(ex, 0);
                }
                return;
            }

            bool bCharge;
            if (File.Exists(m_FamilyItem.Txt))
            {
                bCharge = m_FamilyItem.LoadFamilyManySymbol(uidoc.Document, out bool annuler);
            }
            else
            {
                bCharge = m_FamilyItem.LoadFamily(uidoc.Document);
            }
            if (bCharge)
            {
                m_FamilyItem.SetFamilyMethode2(uidoc);
            }
        }
    }
}
