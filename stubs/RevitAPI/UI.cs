// Stand-in for the Revit host API (Autodesk.Revit.UI and Autodesk.Windows): a plain stand-in that
// keeps the ribbon, the dockable panes and the active document in memory and writes the host's
// dialogs to the console. It is not Revit: nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Events;

namespace Autodesk.Revit.UI
{
    public enum Result { Succeeded, Failed, Cancelled }

    public enum PostableCommand { Save }

    public enum DockPosition { Tabbed }

    public interface IExternalApplication
    {
        Result OnStartup(UIControlledApplication application);
        Result OnShutdown(UIControlledApplication application);
    }

    public interface IExternalCommand
    {
        Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements);
    }

    public interface IDockablePaneProvider
    {
        void SetupDockablePane(DockablePaneProviderData data);
    }

    public interface IDropHandler
    {
        void Execute(UIDocument document, object data);
    }

    public class ElementSet { }

    public class ExternalCommandData
    {
        public UIApplication Application { get; set; }
    }

    public class RevitCommandId
    {
        private RevitCommandId() { }
        public static RevitCommandId LookupPostableCommandId(PostableCommand command) { return new RevitCommandId(); }
    }

    public class DockablePaneId
    {
        public DockablePaneId(Guid guid) { Guid = guid; }
        public Guid Guid { get; }
    }

    public static class DockablePanes
    {
        public static class BuiltInDockablePanes
        {
            public static readonly DockablePaneId PropertiesPalette = new DockablePaneId(new Guid("5f2a63e1-08a4-4c6b-9d1e-3b7c0a4e2d51"));
        }
    }

    public class DockablePaneState
    {
        public DockPosition DockPosition { get; set; }
        public DockablePaneId TabBehind { get; set; }
    }

    public class DockablePaneProviderData
    {
        public System.Windows.FrameworkElement FrameworkElement { get; set; }
        public DockablePaneState InitialState { get; set; }
    }

    /// <summary>A registered pane; the registry lives as long as the host.</summary>
    public class DockablePane
    {
        private static readonly Dictionary<Guid, DockablePane> s_panes = new Dictionary<Guid, DockablePane>();

        internal DockablePane(string title) { Title = title; }
        public string Title { get; }
        public void Show() { Console.WriteLine("[Revit] pane shown: " + Title); }
        public void Hide() { Console.WriteLine("[Revit] pane hidden: " + Title); }

        public static bool PaneExists(DockablePaneId id) { return id != null && s_panes.ContainsKey(id.Guid); }
        internal static DockablePane Get(DockablePaneId id) { return s_panes[id.Guid]; }

        internal static void Register(DockablePaneId id, string title)
        {
            if (id == null || PaneExists(id)) throw new ArgumentException("Pane id missing or already registered.");
            s_panes.Add(id.Guid, new DockablePane(title));
        }
    }

    public class RibbonItemData
    {
        public RibbonItemData(string name, string text) { Text = text; }
        public string Text { get; }
    }

    public class PushButtonData : RibbonItemData
    {
        public PushButtonData(string name, string text, string assemblyName, string className) : base(name, text) { }
    }

    public class RibbonItem
    {
        internal RibbonItem() { }
    }

    public class RibbonPanel
    {
        internal RibbonPanel(string name) { Name = name; }
        public string Name { get; }
        public RibbonItem AddItem(RibbonItemData itemData)
        {
            Console.WriteLine("[Revit] button '" + itemData.Text + "' added to panel " + Name);
            return new RibbonItem();
        }
    }

    public class UIControlledApplication
    {
        private const string AddInsTab = "Add-Ins";
        private readonly Dictionary<string, List<RibbonPanel>> m_panels = new Dictionary<string, List<RibbonPanel>>(StringComparer.OrdinalIgnoreCase);

        public Autodesk.Revit.ApplicationServices.ControlledApplication ControlledApplication { get; } = new Autodesk.Revit.ApplicationServices.ControlledApplication();

        public event EventHandler<ViewActivatedEventArgs> ViewActivated;

        /// <summary>Raises ViewActivated as the host does when a view of the active document shows.</summary>
        public void RaiseViewActivated(UIApplication application)
        {
            ViewActivated?.Invoke(application, new ViewActivatedEventArgs());
        }

        public RibbonPanel CreateRibbonPanel(string panelName) { return CreateRibbonPanel(AddInsTab, panelName); }

        public RibbonPanel CreateRibbonPanel(string tabName, string panelName)
        {
            if (!m_panels.TryGetValue(tabName, out List<RibbonPanel> panels)) m_panels[tabName] = panels = new List<RibbonPanel>();
            if (panels.Any(p => p.Name == panelName)) throw new ArgumentException("Panel already exists: " + panelName);
            RibbonPanel panel = new RibbonPanel(panelName);
            panels.Add(panel);
            return panel;
        }

        public List<RibbonPanel> GetRibbonPanels(string tabName)
        {
            return m_panels.TryGetValue(tabName, out List<RibbonPanel> panels) ? panels.ToList() : new List<RibbonPanel>();
        }

        public void RegisterDockablePane(DockablePaneId id, string title, IDockablePaneProvider provider)
        {
            DockablePane.Register(id, title);
            provider.SetupDockablePane(new DockablePaneProviderData());
        }
    }

    public class UIApplication
    {
        private static UIApplication s_current;

        public UIApplication(Autodesk.Revit.ApplicationServices.Application application)
        {
            Application = application;
            s_current = this;
        }

        public Autodesk.Revit.ApplicationServices.Application Application { get; }
        public UIDocument ActiveUIDocument { get; set; }
        public event EventHandler<IdlingEventArgs> Idling;

        public DockablePane GetDockablePane(DockablePaneId id) { return DockablePane.Get(id); }

        /// <summary>The stand-in posts no command.</summary>
        public bool CanPostCommand(RevitCommandId commandId) { return false; }
        public void PostCommand(RevitCommandId commandId) { throw new InvalidOperationException("No command can be posted."); }

        /// <summary>The drop happens at once, on the active document of the session's application.</summary>
        public static void DoDragDrop(object data, IDropHandler handler) { handler.Execute(s_current.ActiveUIDocument, data); }
    }

    public class PromptForFamilyInstancePlacementOptions
    {
        public bool PlaceAirTerminalOnDuct { get; set; }
    }

    public class UIDocument
    {
        public UIDocument(UIApplication application, Document document)
        {
            Application = application;
            Document = document;
        }

        public UIApplication Application { get; }
        public Document Document { get; }

        public bool CanPlaceElementType(ElementType elementType) { return elementType is FamilySymbol; }

        public void PromptForFamilyInstancePlacement(FamilySymbol familySymbol)
        {
            PromptForFamilyInstancePlacement(familySymbol, new PromptForFamilyInstancePlacementOptions());
        }

        /// <summary>
        /// The user's one click: one instance of the type, with the type's parameters, placed on the
        /// document's first duct when the options allow it, else without a host.
        /// </summary>
        public void PromptForFamilyInstancePlacement(FamilySymbol familySymbol, PromptForFamilyInstancePlacementOptions options)
        {
            Element duct = options.PlaceAirTerminalOnDuct ? Document.Elements.OfType<Autodesk.Revit.DB.Mechanical.Duct>().FirstOrDefault() : null;
            FamilyInstance instance = Document.Add(new FamilyInstance { Name = familySymbol.Name, Symbol = familySymbol, Category = familySymbol.Category, Host = duct });
            instance.Parameters.AddRange(familySymbol.Parameters.Select(p => new Parameter(instance, p.Name)));
            Console.WriteLine("[Revit] placed " + familySymbol.FamilyName + " : " + familySymbol.Name);
            Document.Application.OnDocumentChanged(Document, new List<ElementId> { instance.Id });
        }
    }

    /// <summary>A dialog of the host: its text goes to the console.</summary>
    public class TaskDialog
    {
        public TaskDialog(string title) { Title = title; }
        public string Title { get; }
        public string MainInstruction { get; set; }
        public string MainContent { get; set; }
        public string FooterText { get; set; }
        public bool TitleAutoPrefix { get; set; }

        public void Show()
        {
            Console.WriteLine("[Revit dialog] " + Title + " | " + MainInstruction + " | " + MainContent + " | " + FooterText);
        }

        public static void Show(string title, string mainInstruction)
        {
            new TaskDialog(title) { MainInstruction = mainInstruction }.Show();
        }
    }
}

namespace Autodesk.Revit.UI.Events
{
    public class ViewActivatedEventArgs : EventArgs { }
    public class IdlingEventArgs : EventArgs { }
}

namespace Autodesk.Revit.UI.Selection
{
    public enum ObjectType { Element }
}

namespace Autodesk.Windows
{
    public class RibbonTab
    {
        public string Id { get; set; }
        public string Name { get; set; }
    }

    public class RibbonControl
    {
        public List<RibbonTab> Tabs { get; } = new List<RibbonTab>();
    }

    public static class ComponentManager
    {
        public static RibbonControl Ribbon { get; } = new RibbonControl();
    }
}
