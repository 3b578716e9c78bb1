using System;
using System.Windows.Forms;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.ApplicationServices;
using WelrarioRvt.Utils;
using NormeBex.ExcludeJLI;

namespace NormeBex.ExcludeWELRARIO
{
    /// <summary>
    /// Each command class caches its ExternalCommandData statically. The Cached* properties throw
    /// until Execute has run once.
    /// </summary>
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    public class ExtCmdLite: Autodesk.Revit.UI.IExternalCommand
    {
        /// <summary>
        /// This field is set on each Execute, so the properties always reflect the latest command
        /// call.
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
            // Throws when no document is open, because ActiveUIDocument is then null.
            get { return CachedUiApp.ActiveUIDocument.Document; }
        }


        public Result Execute(ExternalCommandData cmdData, ref string msg, ElementSet elemSet)
        {
            _cachedCmdData = cmdData;

            // Without level-2 licence the command is cancelled quietly, with only a log entry.
            if (WelrarioRvt.Functions.hasLicenceLevel2(true) == false)
            {
               
                Log.Message("Erreur 1252dfsd, licence introuvable.", 0);
                return Result.Cancelled;
            }

            try
            {
                // The pane id belongs to ExtAppLite. If that application did not register its
                // pane, the user sees an error and gets Failed.
                if (!DockablePane.PaneExists(ExtAppLite.paneId))
                { MessageBox.Show("Ereur 9845"); return Result.Failed; }

                DockablePane dockablePane = CachedUiApp.GetDockablePane(ExtAppLite.paneId);

                if (dockablePane != null)
                { dockablePane.Show(); }

                return Result.Succeeded;

            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.ToString());
                return Result.Failed;
            }
        }
    }
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    public class ExtCmdStore : Autodesk.Revit.UI.IExternalCommand
    {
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
            get { return CachedUiApp.ActiveUIDocument.Document; }
        }


        public Result Execute(ExternalCommandData cmdData, ref string msg, ElementSet elemSet)
        {
            _cachedCmdData = cmdData;

            
            // The store licence check is done before touching the pane. On failure the result is
            // Cancelled, not Failed.
            if(FiPublicMethode.HasLicStore(_cachedCmdData,false) == false)
            {
                return Result.Cancelled;
            }

            try
            {
                // This looks up the pane registered by ExtAppStore.OnStartup. It is missing when
                // startup returned early for the full product.
                if (!DockablePane.PaneExists(ExtAppStore.paneId))
                { MessageBox.Show("Ereur 9845"); return Result.Failed; }

                DockablePane dockablePane = CachedUiApp.GetDockablePane(ExtAppStore.paneId);

                if (dockablePane != null)
                { dockablePane.Show(); }

                return Result.Succeeded;

            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.ToString());
                return Result.Failed;
            }
        }
    }

    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    public class ExtCmdZalsaren : Autodesk.Revit.UI.IExternalCommand
    {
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
            get { return CachedUiApp.ActiveUIDocument.Document; }
        }


        /// <summary>
        /// No licence check here; the command only shows the pane of ExtAppZalsaren_V2.
        /// </summary>
        public Result Execute(ExternalCommandData cmdData, ref string msg, ElementSet elemSet)
        {
            _cachedCmdData = cmdData;


            try
            {
                if (!DockablePane.PaneExists(ExtAppZalsaren_V2.paneId))
                { MessageBox.Show("Ereur 9845"); return Result.Failed; }

                DockablePane dockablePane = CachedUiApp.GetDockablePane(ExtAppZalsaren_V2.paneId);

                if (dockablePane != null)
                { dockablePane.Show(); }

                return Result.Succeeded;

            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.ToString());
                return Result.Failed;
            }
        }
    }


}
