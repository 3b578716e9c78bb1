/*
 * Shows the dockable pane registered under ExtApp.paneId when the command runs. The command data
 * is cached in a static so the static properties can reach the Revit application and active
 * document afterwards.
 */
using System;
using System.Windows.Forms;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.ApplicationServices;
using WelrarioRvt.Utils;

namespace NormeBex.ExcludeWELRARIO
{
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    public class ExtCmd : Autodesk.Revit.UI.IExternalCommand
    {
        /// <summary>
        /// Null until Execute first runs, so the Cached properties throw NullReferenceException
        /// before then; each run replaces it.
        /// </summary>
        static ExternalCommandData _cachedCmdData;
        public static Autodesk.Revit.UI.UIApplication CachedUiApp
        {
            get { return _cachedCmdData.Application; }
        }

        /// <summary>Application context.</summary>
        public static Autodesk.Revit.ApplicationServices.Application CachedApp
        {
            get { return CachedUiApp.Application; }
        }

        /// <summary>Document context.</summary>
        public static Document CachedDoc
        {
            // Needs an open active document.
            get { return CachedUiApp.ActiveUIDocument.Document; }
        }


        public Result Execute(ExternalCommandData cmdData, ref string msg, ElementSet elemSet)
        {
            _cachedCmdData = cmdData;


            try
            {
                // A missing pane and a null pane both become exceptions that end in the catch,
                // which logs and returns Failed; the missing-pane case also shows a message box.
                if (!DockablePane.PaneExists(ExtApp.paneId))
                { MessageBox.Show("Ereur 9845"); throw new Exception("Ereur 9845 paneId introuvable.");}

                DockablePane dockablePane = CachedUiApp.GetDockablePane(ExtApp.paneId);

                if (dockablePane != null)
                { dockablePane.Show(); }
                else { throw new Exception("Ereur 987545 pane null."); }

                return Result.Succeeded;

            }
            catch (Exception exc)
            {
                Log.Message(exc,1);
                return Result.Failed;
            }
        }
    }
}
