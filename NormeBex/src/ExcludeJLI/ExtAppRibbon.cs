using Autodesk.Revit.UI;
using NormeBex.ExcludeWELRARIO;

namespace NormeBex.ExcludeJLI
{
    public partial class ExtAppLite
    {
        /// <summary>
        /// The button that shows the pane. While the main product runs it goes into the main
        /// product's NormeBex panel when that panel is found; otherwise into a new NormeBex panel.
        /// </summary>
        private RibbonPanel CreateRibbonPanel(UIControlledApplication application, bool isDralaliaRMEPLance)
        {
            RibbonPanel panel = (isDralaliaRMEPLance ? GetRibonPanelByID("DRALALIA", "NormeBex", application) : null)
                ?? application.CreateRibbonPanel("NormeBex");
            return ExtAppButton.AddTo(panel, typeof(ExtCmdLite));
        }
    }

    public partial class ExtAppZalsaren_V2
    {
        private void CreateRibbonPanel(RibbonPanel panel)
        {
            ExtAppButton.AddTo(panel, typeof(ExtCmdZalsaren));
        }
    }
}
