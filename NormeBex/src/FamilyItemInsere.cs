using System.Windows.Forms;
using Autodesk.Revit.DB;

namespace NormeBex
{
    /// <summary>
    /// A family already in the project, as the inserted-families list shows it.
    /// </summary>
    public class FamilyItemInsere : ListViewItem
    {
        private Family m_Family;
        private System.Drawing.Image m_image;

        public System.Drawing.Image Image
        {
            get { return m_image; }
        }

        /// <summary>
        /// The picture is the host's preview of the family's first type, else the not-found picture.
        /// </summary>
        public FamilyItemInsere(Family family) : base(family.Name, family.Name)
        {
            m_Family = family;
            Name = family.Name;
            FamilySymbol typ = GetPremierType();
            if (typ != null)
            {
                m_image = typ.GetPreviewImage(new System.Drawing.Size(100, 100));
            }
            if (m_image == null)
            {
                m_image = FiPublicMethode.GetImgNotFoundImage();
            }
        }

        internal FamilySymbol GetPremierType()
        {
            foreach (ElementId id in m_Family.GetFamilySymbolIds())
            {
                return m_Family.Document.GetElement(id) as FamilySymbol;
            }
            return null;
        }
    }
}
