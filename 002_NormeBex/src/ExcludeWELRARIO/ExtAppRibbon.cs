using Autodesk.Revit.UI;

namespace NormeBex.ExcludeWELRARIO
{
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
            panel.AddItem(new PushButtonData("DorteLor", "DorteLor", typeof(ExtCmdLiteCustom).Assembly.Location, typeof(ExtCmdLiteCustom).FullName));
            return panel;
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
            panel.AddItem(new PushButtonData("DorteLor", "DorteLor", typeof(ExtCmdStore).Assembly.Location, typeof(ExtCmdStore).FullName));
            return panel;
        }
    }

    public partial class ExtAppOLD
    {
        private void CreateRibbonPanel(RibbonPanel panel)
        {
            panel.AddItem(new PushButtonData("DorteLor", "DorteLor", typeof(ExtCmdOLD).Assembly.Location, typeof(ExtCmdOLD).FullName));
        }
    }

    public partial class ExtAppWithBUtton
    {
        private void CreateRibbonPanel(RibbonPanel panel)
        {
            panel.AddItem(new PushButtonData("DorteLor", "DorteLor", typeof(ExtCmdWithBUtton).Assembly.Location, typeof(ExtCmdWithBUtton).FullName));
        }
    }

    public partial class ExtAppZalsaren
    {
        private void CreateRibbonPanel(RibbonPanel panel)
        {
            panel.AddItem(new PushButtonData("DorteLor", "DorteLor", typeof(ExtCmdZalsaren_V1).Assembly.Location, typeof(ExtCmdZalsaren_V1).FullName));
        }
    }
}
