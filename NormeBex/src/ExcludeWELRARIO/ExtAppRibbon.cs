using System;
using Autodesk.Revit.UI;

namespace NormeBex.ExcludeWELRARIO
{
    /// <summary>The DorteLor button that every edition puts in its panel, running the edition's command.</summary>
    static class ExtAppButton
    {
        internal static RibbonPanel AddTo(RibbonPanel panel, Type command)
        {
            panel.AddItem(new PushButtonData("DorteLor", "DorteLor", command.Assembly.Location, command.FullName));
            return panel;
        }
    }

    public partial class ExtAppLiteCustom
    {
        /// <summary>
        /// The button that shows the pane. While the main product runs it goes into the main
        /// product's NormeBex panel when that panel is found; otherwise into a new NormeBex panel.
        /// </summary>
        private RibbonPanel CreateRibbonPanel(UIControlledApplication application, bool isDralaliaRMEPLance)
        {
            RibbonPanel panel = (isDralaliaRMEPLance ? GetRibonPanelByID("DRALALIA", "NormeBex", application) : null)
                ?? application.CreateRibbonPanel("NormeBex");
            return ExtAppButton.AddTo(panel, typeof(ExtCmdLiteCustom));
        }
    }

    public partial class ExtAppStore
    {
        /// <summary>
        /// As ExtAppLiteCustom.CreateRibbonPanel, with the store's command.
        /// </summary>
        private RibbonPanel CreateRibbonPanel(UIControlledApplication application, bool isDralaliaRMEPLance)
        {
            RibbonPanel panel = (isDralaliaRMEPLance ? GetRibonPanelByID("DRALALIA", "NormeBex", application) : null)
                ?? application.CreateRibbonPanel("NormeBex");
            return ExtAppButton.AddTo(panel, typeof(ExtCmdStore));
        }
    }

    public partial class ExtAppOLD
    {
        private void CreateRibbonPanel(RibbonPanel panel)
        {
            ExtAppButton.AddTo(panel, typeof(ExtCmdOLD));
        }
    }

    public partial class ExtAppWithBUtton
    {
        private void CreateRibbonPanel(RibbonPanel panel)
        {
            ExtAppButton.AddTo(panel, typeof(ExtCmdWithBUtton));
        }
    }

    public partial class ExtAppZalsaren
    {
        private void CreateRibbonPanel(RibbonPanel panel)
        {
            ExtAppButton.AddTo(panel, typeof(ExtCmdZalsaren_V1));
        }
    }
}
