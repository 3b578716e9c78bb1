/*
 * Revit external application that, once loaded, either steps aside for the full product or sets
 * itself up in lite mode. When the full product is detected at startup, it only builds a ribbon
 * panel, resets defaults from a versioned DLL path and returns Cancelled. Otherwise it sets the UI
 * culture, builds the ribbon, creates the main page and registers it as a dockable pane, then
 * hooks ApplicationInitialized and ViewActivated. Each view activation may seed family folders
 * from Revit's library paths and hides the pane while the licence check fails. The static page and
 * pane id are shared by startup, the handlers and shutdown, which saves favourites and
 * preferences.
 */
using System;
using System.IO;
using System.Reflection;
using System.Globalization;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Interop;

using System.Windows.Controls;
using Microsoft.Win32;
using System.Security.AccessControl;
using System.Threading;

using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.ApplicationServices;
using System.Windows.Forms;
using System.Windows.Input;

namespace NormeBex.ExcludeWELRARIO
{
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    public partial class ExtAppStore : Autodesk.Revit.UI.IExternalApplication
    {
        


        #region cache
        /// <summary>
        /// Set only on the lite path, after the ribbon has been built; it stays null when the full
        /// product is detected.
        /// </summary>
        internal static UIControlledApplication _cachedUiCtrApp;

        #endregion
        #region Dockable panel

        /// <summary>
        /// Built from the GUID in the main page's user preferences and used both by registration
        /// and by the lookup in application_ViewActivated; if building it throws, it keeps its
        /// previous value.
        /// </summary>
        internal static DockablePaneId paneId;



        #endregion Dockable panel

        /// <summary>
        /// Holds the panel returned by CreateRibbonPanel in either startup branch.
        /// </summary>
        internal RibbonPanel _ribbon;
        /// <summary>
        /// Refreshed from the sender on every view activation, before the library-path and licence
        /// checks use it.
        /// </summary>
        internal Autodesk.Revit.ApplicationServices.Application _Application;


        #region Main page
        /// <summary>
        /// The default/main/first page
        /// </summary>
        internal static MainPage DefaultMainPage = null;
        #endregion Main page
        #region IExternalApplication members

        /// <summary>
        /// Revit calls this once at load. When the full DRALALIA product is running, only its ribbon
        /// panel is built and the add-in returns Cancelled, so no dock pane, events or shutdown
        /// saving are set up for it.
        /// </summary>
        public Autodesk.Revit.UI.Result OnStartup(UIControlledApplication uiApp)
        {


            if (FiPublicMethode.IsDralaliaRMEPLance() == true)
            {

                _ribbon = CreateRibbonPanel(uiApp, true);
                // Builds the DLL path by inserting the Revit version string into a fixed install
                // folder, then resets defaults from that file before cancelling.
                FiPublicMethode.ReintialiseDefaultValues("C:\\Program Files\\DRALALIA\\DralaliaRMep_20" + UIRmep.FiPublicSpecificVersionRevit.sRevitVersion4NormeBex + "\\SUPPORT\\DLL\\DorteLor.dll");
                return Result.Cancelled;
            }


            FiPublicMethode.isLiteVersion = true;// pour lerstore ne pas afficher les boutons 

            // Startup goes on only when SetLiteMode returns true; by then it has already set the
            // culture and built the ribbon panel.
            if (SetLiteMode(uiApp) == false)
                return Result.Cancelled;

            // Registration below goes through this cached static rather than through the
            // parameter; both refer to the same object.
            _cachedUiCtrApp = uiApp;
            try
            {
                // A failure here, in creating the page or in registering the pane, reaches the
                // outer catch, which only shows a message box; startup still hooks the events and
                // returns Succeeded.
                DefaultMainPage = new MainPage();
                // A preference GUID that cannot form a pane id is logged, and registration then
                // runs with whatever paneId already holds.
                try{paneId = new DockablePaneId(DefaultMainPage.UserPreference.guidBrowser);}catch (Exception exc){Log.Message(exc, 1);}

                _cachedUiCtrApp.RegisterDockablePane(paneId, "DorteLor Lite", DefaultMainPage);

            }
            catch (System.Exception exc)
            {
                System.Windows.MessageBox.Show(exc.ToString());
            }


            // The events are hooked only on the lite path; OnShutdown separately skips saving when
            // the full product is detected.
            uiApp.ControlledApplication.ApplicationInitialized += new EventHandler<ApplicationInitializedEventArgs>(ApplicationInitialized);

            uiApp.ViewActivated += new EventHandler<Autodesk.Revit.UI.Events.ViewActivatedEventArgs>(application_ViewActivated);
            


            return Result.Succeeded;
        }
        /// <summary>
        /// Each activation stops at once when the full product is running; otherwise it uses the
        /// sender's application for folder seeding and for the licence check.
        /// </summary>
        private void application_ViewActivated(object sender, Autodesk.Revit.UI.Events.ViewActivatedEventArgs e)
        {

            if (FiPublicMethode.IsDralaliaRMEPLance() == true)
                return;

            UIApplication UiApplication = sender as UIApplication;
            if (UiApplication == null) { Log.Message("Erreur 2124g1", 1); return; }

            _Application = UiApplication.Application;
            if (_Application == null) { Log.Message("Erreur 212d4g1", 1); return; }

            // While the preference file is missing, every activation adds each library folder
            // whose key does not contain DETAIL in any letter case, and it reloads the page after
            // each folder it adds. For example, keys "A Library" and "A Detail Library" add only
            // the first.
            if(!File.Exists(FiPublicMethode.sPathUserPreference))
            {

                IDictionary<String, String> dictsPathLibrary = _Application.GetLibraryPaths();
                // A single failing folder ends the whole loop: the exception is logged and the
                // remaining library entries are skipped.
                try
                {
                    foreach (var dir in dictsPathLibrary)
                    {
                        if (!dir.Key.ToUpper().Contains("DETAIL"))
                        {
                            string sourceDirectory = dir.Value;
                            if (!string.IsNullOrEmpty(sourceDirectory) & Directory.Exists(sourceDirectory))
                            {
                                // The folder's parent directory goes in as the second argument;
                                // for example, a library at D:\Lib\Families passes D:\Lib.
                                FiPublicMethode.AddNewFamilyFolderToIni(sourceDirectory, Path.GetDirectoryName(sourceDirectory), true);
                                DefaultMainPage.ChargerBFF();
                            }
                        }
                    }
                }
                catch(Exception exc) { Log.Message(exc,0); }
            }

            try
            {
                // Without a registered pane nothing is hidden, and the activation only logs.
                if (!DockablePane.PaneExists(paneId))
                { Log.Message("Ereur 9845", 0); return; }

                DockablePane dockablePane = UiApplication.GetDockablePane(paneId);

                if (dockablePane != null)
                {
                    // The pane is hidden on every activation for which the licence check fails, so
                    // a pane reopened by hand is hidden again at the next view change.
                    if (FiPublicMethode.HasLicStore(_Application, true) == false)
                        dockablePane.Hide();
                }
            }
            catch (Exception exc)
            {
                Log.Message(exc, 1);
            }




        }

        /// <summary>
        /// Runs the full-product check once Revit has finished initialising; the returned value is
        /// ignored.
        /// </summary>
        private void ApplicationInitialized(object sender, ApplicationInitializedEventArgs e)
        {
            FiPublicMethode.IsDralaliaRMEPLance();
        }

        /// <summary>
        /// Matches OnStartup's check: while the full product is running, nothing is saved and
        /// Cancelled is returned.
        /// </summary>
        public Autodesk.Revit.UI.Result OnShutdown(UIControlledApplication uiApp)
        {
            if (FiPublicMethode.IsDralaliaRMEPLance() == true)
                return Result.Cancelled;
            try
            {
                // Favourites are saved before preferences, so an exception in SaveFavoris means
                // preferences are not written; any exception is logged and the result becomes
                // Failed.
                if (DefaultMainPage != null)
                {
                    DefaultMainPage.SaveFavoris();
                    FiPublicMethode.SaveUserPreference(DefaultMainPage.UserPreference, FiPublicMethode.sPathUserPreference);
                }

                return Result.Succeeded;
            }
            catch (Exception e)
            {
                Log.Message(e, 1);
                return Result.Failed;
            }
        }

        #endregion IExternalApplication members
        /// <summary>Set lite</summary>

        
        bool SetLiteMode(UIControlledApplication application)
        {
            // French maps to the neutral fr culture and any other Revit language to neutral en;
            // the culture is set on the current thread only, before the ribbon panel is created.
            LanguageType Language = application.ControlledApplication.Language;


            CultureInfo En = new CultureInfo("en");
            CultureInfo FR = new CultureInfo("fr");

            if (Language == LanguageType.French)
            {
                Thread.CurrentThread.CurrentUICulture = FR;

            }
            else
            {
                Thread.CurrentThread.CurrentUICulture = En;
            }

            _ribbon = CreateRibbonPanel(application, false);

            return true;
        }
        #region GetRibonPanelByID
        /// <summary>
        /// get a ribon panel from a tab id and ribon name
        /// </summary>
        Autodesk.Revit.UI.RibbonPanel GetRibonPanelByID(string idTab, string ribonName, UIControlledApplication application)
        {
            // Tabs are matched on Id, not on their display name, ignoring case; panels are then
            // listed by the tab's Name and matched on name, also ignoring case. An exception while
            // checking one tab is swallowed and the search moves to the next, and null means
            // nothing matched.
            foreach (Autodesk.Windows.RibbonTab tab in Autodesk.Windows.ComponentManager.Ribbon.Tabs)
            {
                try
                {
                    if (tab.Id.ToUpper().Equals(idTab.ToUpper()))
                    {
                        foreach (Autodesk.Revit.UI.RibbonPanel panel in application.GetRibbonPanels(tab.Name))
                        {
                            if (panel.Name.ToUpper().Equals(ribonName.ToUpper()))
                            {
                                // si on le retrouve on le renvoie
                                return panel;
                            }
                        }
                    }
                }
                catch { }
            }

            // sinon on renvoie la valeur null
            return null;
        }

        #endregion
        #region shared members
        /// <summary>
        /// Get the full path to the application resources directory
        /// </summary>
        string GetApplicationResourcesPath()
        {

            // Computed once and cached in a static; for example, an assembly in D:\Addins gives
            // D:\Addins\Resources\ with a trailing separator.
            if (string.IsNullOrEmpty(sm_appResourcePath))
            {
                sm_appResourcePath = string.Concat(GetAssemblyPath(), @"\Resources\");
            }
            return sm_appResourcePath;
        }

        /// <summary>
        /// Get the full path to the executing assembly directory
        /// </summary>
        string GetAssemblyPath()
        {
            if (string.IsNullOrEmpty(sm_assemblyPath))
            {
                // This is the directory of the executing assembly, that is, the folder holding
                // this add-in's DLL.
                sm_assemblyPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            }
            return sm_assemblyPath;
        }

        private System.Windows.Media.ImageSource BmpImageSource(string embeddedPath)
        {
            // embeddedPath must be the full manifest resource name; an unknown name yields a null
            // stream, which the decoder rejects with an exception. Only the first frame of the
            // bitmap is returned.
            return new System.Windows.Media.Imaging.BmpBitmapDecoder(
              GetType().Assembly.GetManifestResourceStream(embeddedPath),
              System.Windows.Media.Imaging.BitmapCreateOptions.PreservePixelFormat,
              System.Windows.Media.Imaging.BitmapCacheOption.Default
            ).Frames[0];
        }
        #endregion shared members

        #region private fields
        /// <summary>
        /// Static caches for this class, filled on the first call to the path helpers and never
        /// reset.
        /// </summary>
        static string sm_assemblyPath = null;
        static string sm_appResourcePath = null;
        #endregion private fields
    }
}
