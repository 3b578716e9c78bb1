using System;
using System.IO;
using System.Diagnostics;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.Windows;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.ApplicationServices;
using System.Reflection;
using System.Globalization;
using WelrarioRvt;
using WelrarioRvt.Utils;
namespace NormeBex.ExcludeWELRARIO
{
    [TransactionAttribute(TransactionMode.Manual)]
    public partial class ExtAppOLD : IExternalApplication
    {
        #region varibales members

        #region internal variables member
        /// <summary>
        /// Cached instance of UI Controlled Application
        /// </summary>
        internal static UIControlledApplication _cachedUiCtrApp;

        /// <summary>
        /// Dockable Pane Browser Id
        /// </summary>
        internal static DockablePaneId paneId;
        public int oldValueDisplayModeBrowser = 0;

        internal static MainPage DefaultMainPage;
        private static string sm_assemblyPath;
        private static string sm_appResourcePath;
        internal bool _RibbonExist = true;
        #endregion internal variables member
        #endregion varibales members

        #region ExtAPP methods
        #region public methods
        ///<summary>
        /// Creates the ribbon panel and registers the family browser dockable pane
        /// </summary>
        public Result OnStartup(UIControlledApplication uiApp)
        {
            // Lite mode is chosen only when neither UIRmep.dll nor DralaliaRMep.dll is in the DLL
            // folder. If either file is present, the full edition requires the DRALALIA tab.
            string path = Path.Combine(FiPublicMethode.sPathRepertoireDll, "DralaliaRMep.dll");
            if (!File.Exists(Path.Combine(FiPublicMethode.sPathRepertoireDll, "UIRmep.dll")) && !File.Exists(path))
            {
                FiPublicMethode.isLiteVersion = true;
                if (!SetLiteMode(uiApp)) { return Result.Cancelled; }
            }
            if (!FiPublicMethode.isLiteVersion)
            {
                if (!WelrarioRvt.RvtFunctions.IsRibbonTabExist("DRALALIA"))
                {
                    // Clearing this flag makes OnShutdown skip saving, since no pane or
                    // preferences were loaded.
                    this._RibbonExist = false;
                    return Result.Failed;
                }
            }
            try
            {
                if (!FiPublicMethode.isLiteVersion)
                {
                    // The panel is looked up by the tab's display name, so it must already exist
                    // under "Dralalia RMEP".
                    RibbonPanel ribbonNormeBex = this.GetRibonPanel("Dralalia RMEP", "NormeBex", uiApp);
                    if (ribbonNormeBex == null)
                    {
                        System.Windows.Forms.MessageBox.Show("Error initialisation ribbonNormeBex.");
                        return Result.Cancelled;
                    }


                    CreateRibbonPanel(ribbonNormeBex);
                }
                DefaultMainPage = new MainPage();

                try
                {
                    // new DockablePaneId for Dralalia Dock Panel View
                    paneId = new DockablePaneId(DefaultMainPage.UserPreference.guidBrowser);
                    // new dockable pane to the persistent state of the dockable pane (its position on screen, its visibility)
                    // will automatically be retrieved the next time the user starts Revit, and will be reinstated in its
                    // last saved state. You won't need to explicitly write code in the OnStartup method to show the pane.
                    DockablePaneProviderData data = new DockablePaneProviderData();
                    data.FrameworkElement = DefaultMainPage;
                    data.InitialState = new DockablePaneState();

                    data.InitialState.DockPosition = DockPosition.Tabbed;
                    // the dockable pane will be tabbed behind Properties
                    data.InitialState.TabBehind = DockablePanes.BuiltInDockablePanes.PropertiesPalette;
                }
                catch (Exception ex)
                {
                    System.Windows.Forms.MessageBox.Show(ex.Message);
                    Log.Message(ex, 0);
                    
                }
                // Lite registration is not wrapped locally. A failure there goes to the outer
                // catch and startup returns Failed.
                if (FiPublicMethode.isLiteVersion)
                    uiApp.RegisterDockablePane(paneId, "DorteLor - Lite", DefaultMainPage);
                else
                {
                    try
                    {
                        uiApp.RegisterDockablePane(paneId, "DorteLor", DefaultMainPage);
                        Log.Message("Registrable dock panel="+paneId.Guid.ToString(), 0);
                    }
                    catch (Exception ex)
                    {
                        System.Windows.Forms.MessageBox.Show(ex.Message);
                    }
                }

                // Records the browser display mode as it was when Revit started.
                oldValueDisplayModeBrowser = DefaultMainPage.UserPreference.DisplayModeBrowser;
                return Result.Succeeded;
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.ToString());
                return Result.Failed;
            }
        }

        private bool SetLiteMode(UIControlledApplication application)
        {
            // 32-bit systems are refused before the licence is checked.
            if (!System.Environment.Is64BitOperatingSystem)
            {
                TaskDialog.Show("Fisarmep", "DralaliaRMEP n'est pas compatible avec l'architecture 32bits !");
                return false;
            }

            string language = System.Environment.GetEnvironmentVariable("LANGUECIMOJ");

            if (!string.IsNullOrEmpty(language))
            {
                CultureInfo en = new CultureInfo("en");
                CultureInfo fr = new CultureInfo("fr-FR");
            }



            // The licence values come from CDralalia. A failure shows a dialog and cancels startup.
            string User = CDralalia.GetVal1();
            string Processor = CDralalia.GetVal2();

            CDralalia fs = new CDralalia(User, Processor);
            if (!(fs.cDralaliaK()))
            {
                TaskDialog.Show("Dralalia", "Erreur de licence DRALALIA , vérifiez que vous avez lancé  Revit depuis le raccourci NormeBex.");
                return false;
            }

            // This is a relative file name, so it is resolved against the current working
            // directory. A missing file only shows a dialog; startup continues.
            string dd = "fisalive.exe";
            if (File.Exists(dd))
                System.Diagnostics.Process.Start(dd);
            else
                FiTaskDialog.Show(dd + "   n'existe pas!", "", "Dralalia");

            // A panel created by name alone goes on the Add-Ins tab.
            RibbonPanel panelPmmF = application.CreateRibbonPanel("NormeBex");


            CreateRibbonPanel(panelPmmF);
            return true;
        }
        ///<summary>
        /// Handles the Shutdown event. Saves the favourites and the user preferences
        /// <param name="uiApp">UIControlledApplication controlling the revit application</param>
        /// <returns>Result code</returns>
        /// </summary>
        public Result OnShutdown(UIControlledApplication uiApp)
        {

            if (!this._RibbonExist) { return Result.Cancelled; }

            try
            {
                if (DefaultMainPage != null)
                {
                    DefaultMainPage.SaveFavoris();
                    FiPublicMethode.SaveUserPreference(DefaultMainPage.UserPreference, FiPublicMethode.sPathUserPreference);
                }
                return Result.Succeeded;
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.ToString());

                return Result.Failed;
            }
        }
        #endregion public methods

        /// <summary>
        /// The tab is matched by its display name, ignoring case. Exceptions for a tab are
        /// swallowed and the next tab is tried. Returns null when nothing matches.
        /// </summary>
        private RibbonPanel GetRibonPanel(string tabName, string ribonName, UIControlledApplication application)
        {

            foreach (Autodesk.Windows.RibbonTab tabs in Autodesk.Windows.ComponentManager.Ribbon.Tabs)
            {
                try
                {
                    if (tabs.Name.ToUpper().Equals(tabName.ToUpper()))
                    {
                        foreach (RibbonPanel panel in application.GetRibbonPanels(tabName))
                        {
                            if (panel.Name.ToUpper().Equals(ribonName.ToUpper()))
                            {
                                return panel;
                            }

                        }
                    }
                }
                catch { }
            }
            return null;

        }

        ///<summary>
        /// Gets the path to the Application Resources folder
        /// <returns>Path of Application Resources folder</returns>
        /// </summary>
        private string GetApplicationResourcesPath()
        {
            // Computed once and then reused through the static field for the rest of the session.
            if (string.IsNullOrEmpty(sm_appResourcePath))
            {
                sm_appResourcePath = GetAssemblyPath() + "\\Resources\\";
            }
            return sm_appResourcePath;
        }

        ///<summary>
        /// Gets the folder of the executing assembly
        /// <returns>Assembly folder</returns>
        /// </summary>

        private string GetAssemblyPath()
        {
            if (string.IsNullOrEmpty(sm_assemblyPath))
            {
                sm_assemblyPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            }
            return sm_assemblyPath;
        }

        /// <summary>
        /// Gets the image source
        /// <param name="embeddedPath">Path to the resource</param>
        /// <returns>Image source</returns>
        /// </summary>
        private ImageSource BmpImageSource(string embeddedPath)
        {
            // Only the first frame is returned. The resource name must match the manifest name
            // exactly.
            return new BmpBitmapDecoder(GetType().Assembly.GetManifestResourceStream(embeddedPath),
              BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default).Frames[0];
        }

        #endregion ExtAPP methods
    }
}
