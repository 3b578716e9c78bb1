/*
 * Starts and stops the Zalsaren edition of the add-in, which hosts a MainPage in a Revit dockable
 * pane. OnStartup flags the edition and sets the UI culture from Revit's interface language. When
 * neither UIRmep.dll nor DralaliaRMep.dll is in the DLL folder, it takes the lite path through
 * SetLiteMode's licence check and a new NormeBex panel. Otherwise it requires the DRALALIA tab and
 * an existing NormeBex panel under the Dralalia RMEP tab. It then builds the pane id from the
 * preferences GUID and registers the pane, and OnShutdown saves favourites and preferences unless
 * the tab check failed.
 */
using System;
using System.IO;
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
using WelrarioRvt;
using WelrarioRvt.Utils;
using UIRmep;
using System.Globalization;
using System.Threading;
namespace NormeBex.ExcludeWELRARIO
{
    [TransactionAttribute(TransactionMode.Manual)]
    public partial class ExtAppZalsaren : IExternalApplication
    {
        #region varibales members

        #region public variables membrers
        /// <summary>
        /// Cached instance of UI Controlled Application
        /// </summary>
        public static UIControlledApplication _cachedUiCtrApp;

        /// <summary>
        /// Dockable Pane Browser Id
        /// </summary>
        public static DockablePaneId paneId;

        public int oldValueDisplayModeBrowser = 0;

        /// <summary>
        /// Public static so other code can reach the registered page; it stays null when startup
        /// returns before building it, which OnShutdown checks.
        /// </summary>
        public static MainPage DefaultMainPage;

        /// <summary>
        /// Static lazy caches for GetAssemblyPath and GetApplicationResourcesPath, each filled on
        /// first call.
        /// </summary>
        private static string sm_assemblyPath;
        private static string sm_appResourcePath;
        /// <summary>
        /// Cleared only when the DRALALIA tab is missing; OnShutdown then returns Cancelled without
        /// saving.
        /// </summary>
        public bool _RibbonExist = true;


        #endregion public variables membrers

        #endregion varibales members

        #region ExtAPP methods
        #region public methods

        /// <summary>
        /// Returns Cancelled when SetLiteMode or the panel lookup fails, Failed when the DRALALIA
        /// tab is missing or an exception reaches the outer catch, and Succeeded otherwise.
        /// </summary>
        public Result OnStartup(UIControlledApplication uiApp)
        {


            // Set first, so that every shared code path called below already sees the Zalsaren
            // edition.
            FiPublicMethode.IsZalsarenRmep = true;

           
            // Applied before the edition checks so everything built afterwards runs under Revit's
            // interface language; SetLiteMode applies it again.
            CultureInfo currentUiCulture = WelrarioRvt.RvtFunctions.GetLanguageInterfaceRevit(uiApp, false);
           Thread.CurrentThread.CurrentUICulture = currentUiCulture;
            string path = System.IO.Path.Combine(FiPublicMethode.sPathRepertoireDll, "DralaliaRMep.dll");
            // Lite mode is chosen only when neither DLL exists. With either one present, the
            // DRALALIA tab is required.
            if (!File.Exists(System.IO.Path.Combine(FiPublicMethode.sPathRepertoireDll, "UIRmep.dll"))  && !File.Exists(path ))
            {
                // Setting the lite flag first makes the check below skip the DRALALIA tab
                // requirement and gives the pane the lite title.
                FiPublicMethode.isLiteVersion = true;
                if (!SetLiteMode(uiApp)) { return Result.Cancelled; }
            }
            if (!FiPublicMethode.isLiteVersion)
            {
                // Without the DRALALIA tab the full edition stops here, before any page exists,
                // and clearing _RibbonExist makes OnShutdown skip saving.
                if (!WelrarioRvt.RvtFunctions.IsRibbonTabExist("DRALALIA"))
                {
                    this._RibbonExist = false;
                    return Result.Failed;
                }
            }
            _cachedUiCtrApp = uiApp;
            try
            {
                if (!FiPublicMethode.isLiteVersion)
                {
                    // The panel must already exist under the tab named "Dralalia RMEP"; if it is
                    // not found, startup is cancelled.
                    RibbonPanel ribbonNormeBex = this.GetRibonPanel("Dralalia RMEP", "NormeBex", uiApp);
                    // A missing panel shows a message and cancels startup before any page or pane
                    // is created.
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
                    // If this block throws, the error is shown and logged, and registration still
                    // runs with the paneId already held.
                    paneId = new DockablePaneId(DefaultMainPage.UserPreference.guidBrowser);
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
                // The lite registration is outside any local try, so an error goes to the outer
                // catch and returns Failed; the full registration only shows the error and carries
                // on.
                if (FiPublicMethode.isLiteVersion)
                    uiApp.RegisterDockablePane(paneId, "DorteLor - Lite", DefaultMainPage);
                else
                {
                    try
                    {
                        uiApp.RegisterDockablePane(paneId, "ZALSAREN BIM Objects", DefaultMainPage);
                    }
                    catch (Exception ex)
                    {
                        System.Windows.Forms.MessageBox.Show(ex.Message);
                    }
                }

                oldValueDisplayModeBrowser = DefaultMainPage.UserPreference.DisplayModeBrowser;

                return Result.Succeeded;
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.ToString());
                return Result.Failed;
            }
        }

        /// <summary>
        /// Returns false, which makes OnStartup return Cancelled, on a 32-bit operating system or
        /// when the licence check fails. On success it creates a NormeBex panel on the Add-Ins tab
        /// and hands it to the CreateRibbonPanel overload.
        /// </summary>
        private bool SetLiteMode(UIControlledApplication application)
        {
            if (!System.Environment.Is64BitOperatingSystem)
            {
                TaskDialog.Show("Fisarmep", "DralaliaRMEP n'est pas compatible avec l'architecture 32bits !");
                return false;
            }

           
            CultureInfo currentUiCulture = WelrarioRvt.RvtFunctions.GetLanguageInterfaceRevit(application, false);
           Thread.CurrentThread.CurrentUICulture = currentUiCulture;
            // Both licence values are read from environment variables; an absent variable yields
            // null, which is passed to CDralalia as is.
            string user = System.Environment.GetEnvironmentVariable("USERCIMOJ_SELDERA");
            string proc = "";
             proc = System.Environment.GetEnvironmentVariable("PROCESSORCIMOJ_SELDERA");
            CDralalia fs = new CDralalia(user, proc);
            if (!(fs.cDralaliaK()))
            {
                TaskDialog.Show("Zalsaren RMEP", "Erreur de licence , vérifiez que vous avez lancé  Revit depuis le raccourci NormeBex.");
                return false;
            }

            // Created only on the lite path; the full path reuses the panel that GetRibonPanel
            // finds.
            RibbonPanel panelPmmF = application.CreateRibbonPanel("NormeBex");


            CreateRibbonPanel(panelPmmF);
            return true;
        }

        /// <summary>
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
                    // Favourites are saved before the preferences; an exception in either shows
                    // the full error text and returns Failed.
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

        #endregion ExtAPP methods

        #region private methods
        /// <summary>
        /// Scans the ribbon tabs for one whose display name equals tabName ignoring case, then
        /// returns the first panel on it whose name matches ribonName ignoring case. For example,
        /// tabName "Dralalia RMEP" with ribonName "normebex" finds panel NormeBex. Panels are
        /// requested with tabName as passed rather than the tab's own name. Errors on a tab are
        /// swallowed and the scan continues, and null means no match.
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
        #endregion private methods

        #region ExtApp private methode

        #region not used by now

        /// <summary>
        /// Gets the path to the Application Resources folder
        /// <returns>Path of Application Resources folder</returns>
        /// </summary>
        private string GetApplicationResourcesPath()
        {
            if (string.IsNullOrEmpty(sm_appResourcePath))
            {
                // A folder F gives F\Resources\ with a trailing separator; later calls return the
                // cached string.
                sm_appResourcePath = GetAssemblyPath() + "\\Resources\\";
            }
            return sm_appResourcePath;
        }

        /// <summary>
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
            // Decodes the embedded BMP resource at embeddedPath and returns its first frame,
            // keeping the stored pixel format.
            return new BmpBitmapDecoder(GetType().Assembly.GetManifestResourceStream(embeddedPath),
              BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default).Frames[0];
        }

        #endregion not used by now

        #endregion ExtApp private methode
    }
}
