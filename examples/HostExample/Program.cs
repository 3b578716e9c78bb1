// Does the host's part with the Revit stand-in of stubs/: creates an edition of the add-in, starts
// it, activates a view of a new document, runs the edition's command and shuts the edition down.
// Usage: HostExample <edition class> <command class>
//   e.g. HostExample NormeBex.ExcludeJLI.ExtAppZalsaren_V2 NormeBex.ExcludeWELRARIO.ExtCmdZalsaren
using System;
using System.Reflection;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

class Program
{
    [STAThread]
    static int Main(string[] args)
    {
        if (args.Length != 2)
        {
            Console.WriteLine("Usage: HostExample <edition class> <command class>");
            return 1;
        }
        Assembly addIn = typeof(NormeBex.FamilyItem).Assembly;
        var edition = (IExternalApplication)Activator.CreateInstance(addIn.GetType(args[0], true));
        var command = (IExternalCommand)Activator.CreateInstance(addIn.GetType(args[1], true));

        // The ribbon that the editions look for: the main product's tab and the Zalsaren tab, each
        // with its NormeBex panel.
        var uiCtrlApp = new UIControlledApplication();
        Autodesk.Windows.ComponentManager.Ribbon.Tabs.Add(new Autodesk.Windows.RibbonTab { Id = "DRALALIA", Name = "Dralalia RMEP" });
        uiCtrlApp.CreateRibbonPanel("Dralalia RMEP", "NormeBex");
        string sZalsaren = UIRmep.Resources.UIDicoLanguage.titleTab1Zalsaren;
        Autodesk.Windows.ComponentManager.Ribbon.Tabs.Add(new Autodesk.Windows.RibbonTab { Id = sZalsaren, Name = sZalsaren });
        uiCtrlApp.CreateRibbonPanel(sZalsaren, "NormeBex");

        Console.WriteLine("OnStartup: " + edition.OnStartup(uiCtrlApp));

        var application = new Application();
        var uiApp = new UIApplication(application);
        uiApp.ActiveUIDocument = new UIDocument(uiApp, new Document(application));
        uiCtrlApp.RaiseViewActivated(uiApp);

        string message = string.Empty;
        Console.WriteLine("Execute: " + command.Execute(new ExternalCommandData { Application = uiApp }, ref message, new ElementSet()));
        Console.WriteLine("OnShutdown: " + edition.OnShutdown(uiCtrlApp));
        return 0;
    }
}
