using System;
using System.Windows.Forms;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;

namespace NormeBex.ExcludeWELRARIO
{
    /// <summary>
    /// Shows the pane of an edition, as ExtCmd does for ExtApp: every failure is logged and
    /// returns Failed.
    /// </summary>
    static class ExtCmdShowPane
    {
        internal static Result Execute(ExternalCommandData cmdData, DockablePaneId paneId)
        {
            try
            {
                if (!DockablePane.PaneExists(paneId))
                { MessageBox.Show("Ereur 9845"); throw new Exception("Ereur 9845 paneId introuvable.");}

                DockablePane dockablePane = cmdData.Application.GetDockablePane(paneId);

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

    /// <summary>Shows the pane registered by ExtAppLiteCustom.</summary>
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    public class ExtCmdLiteCustom : Autodesk.Revit.UI.IExternalCommand
    {
        public Result Execute(ExternalCommandData cmdData, ref string msg, ElementSet elemSet)
        {
            return ExtCmdShowPane.Execute(cmdData, ExtAppLiteCustom.paneId);
        }
    }

    /// <summary>Shows the pane registered by ExtAppOLD.</summary>
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    public class ExtCmdOLD : Autodesk.Revit.UI.IExternalCommand
    {
        public Result Execute(ExternalCommandData cmdData, ref string msg, ElementSet elemSet)
        {
            return ExtCmdShowPane.Execute(cmdData, ExtAppOLD.paneId);
        }
    }

    /// <summary>Shows the pane registered by ExtAppWithBUtton.</summary>
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    public class ExtCmdWithBUtton : Autodesk.Revit.UI.IExternalCommand
    {
        public Result Execute(ExternalCommandData cmdData, ref string msg, ElementSet elemSet)
        {
            return ExtCmdShowPane.Execute(cmdData, ExtAppWithBUtton.paneId);
        }
    }

    /// <summary>Shows the pane registered by ExtAppZalsaren.</summary>
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    public class ExtCmdZalsaren_V1 : Autodesk.Revit.UI.IExternalCommand
    {
        public Result Execute(ExternalCommandData cmdData, ref string msg, ElementSet elemSet)
        {
            return ExtCmdShowPane.Execute(cmdData, ExtAppZalsaren.paneId);
        }
    }
}
