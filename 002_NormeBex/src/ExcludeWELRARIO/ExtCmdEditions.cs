using System;
using System.Windows.Forms;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;

namespace NormeBex.ExcludeWELRARIO
{
    /// <summary>
    /// Shows the pane registered by ExtAppLiteCustom, as ExtCmd does for ExtApp.
    /// </summary>
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    public class ExtCmdLiteCustom : Autodesk.Revit.UI.IExternalCommand
    {
        static ExternalCommandData _cachedCmdData;
        public static Autodesk.Revit.UI.UIApplication CachedUiApp
        {
            get { return _cachedCmdData.Application; }
        }

        public Result Execute(ExternalCommandData cmdData, ref string msg, ElementSet elemSet)
        {
            _cachedCmdData = cmdData;

            try
            {
                if (!DockablePane.PaneExists(ExtAppLiteCustom.paneId))
                { MessageBox.Show("Ereur 9845"); throw new Exception("Ereur 9845 paneId introuvable.");}

                DockablePane dockablePane = CachedUiApp.GetDockablePane(ExtAppLiteCustom.paneId);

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

    /// <summary>
    /// Shows the pane registered by ExtAppOLD, as ExtCmd does for ExtApp.
    /// </summary>
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    public class ExtCmdOLD : Autodesk.Revit.UI.IExternalCommand
    {
        static ExternalCommandData _cachedCmdData;
        public static Autodesk.Revit.UI.UIApplication CachedUiApp
        {
            get { return _cachedCmdData.Application; }
        }

        public Result Execute(ExternalCommandData cmdData, ref string msg, ElementSet elemSet)
        {
            _cachedCmdData = cmdData;

            try
            {
                if (!DockablePane.PaneExists(ExtAppOLD.paneId))
                { MessageBox.Show("Ereur 9845"); throw new Exception("Ereur 9845 paneId introuvable.");}

                DockablePane dockablePane = CachedUiApp.GetDockablePane(ExtAppOLD.paneId);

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

    /// <summary>
    /// Shows the pane registered by ExtAppWithBUtton, as ExtCmd does for ExtApp.
    /// </summary>
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    public class ExtCmdWithBUtton : Autodesk.Revit.UI.IExternalCommand
    {
        static ExternalCommandData _cachedCmdData;
        public static Autodesk.Revit.UI.UIApplication CachedUiApp
        {
            get { return _cachedCmdData.Application; }
        }

        public Result Execute(ExternalCommandData cmdData, ref string msg, ElementSet elemSet)
        {
            _cachedCmdData = cmdData;

            try
            {
                if (!DockablePane.PaneExists(ExtAppWithBUtton.paneId))
                { MessageBox.Show("Ereur 9845"); throw new Exception("Ereur 9845 paneId introuvable.");}

                DockablePane dockablePane = CachedUiApp.GetDockablePane(ExtAppWithBUtton.paneId);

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

    /// <summary>
    /// Shows the pane registered by ExtAppZalsaren, as ExtCmd does for ExtApp.
    /// </summary>
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    public class ExtCmdZalsaren_V1 : Autodesk.Revit.UI.IExternalCommand
    {
        static ExternalCommandData _cachedCmdData;
        public static Autodesk.Revit.UI.UIApplication CachedUiApp
        {
            get { return _cachedCmdData.Application; }
        }

        public Result Execute(ExternalCommandData cmdData, ref string msg, ElementSet elemSet)
        {
            _cachedCmdData = cmdData;

            try
            {
                if (!DockablePane.PaneExists(ExtAppZalsaren.paneId))
                { MessageBox.Show("Ereur 9845"); throw new Exception("Ereur 9845 paneId introuvable.");}

                DockablePane dockablePane = CachedUiApp.GetDockablePane(ExtAppZalsaren.paneId);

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
