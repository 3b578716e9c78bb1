using System;
using System.IO;
using System.Windows;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.ApplicationServices;
using WelrarioRvt;
using WelrarioRvt.Utils;
using Autodesk.Revit.DB.Events;
using System.Threading;
using System.Globalization;

namespace NormeBex.ExcludeWELRARIO
{
    [TransactionAttribute(TransactionMode.Manual)]
    public partial class ExtAppLiteCustom : IExternalApplication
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
        internal RibbonPanel _ribbon;
        internal Autodesk.Revit.ApplicationServices.Application _Application;

        internal static MainPage DefaultMainPage;


        #endregion internal variables member
        #endregion varibales members

        #region ExtAPP methods
        #region public methods
        ///<summary>
        /// Sets the interface language, checks the licence, creates the ribbon
        /// and registers the family browser dockable pane
        /// </summary>
        public Result OnStartup(UIControlledApplication uiApp)
        {
            CultureInfo currentUiCulture = WelrarioRvt.RvtFunctions.GetLanguageInterfaceRevit(uiApp, false);

            // A French interface keeps the current UI culture. Any other display name switches the
            // thread to the Revit interface culture. The test is a case-insensitive search for
            // "FR" in the display name.
            if (!currentUiCulture.DisplayName.ToUpper().Contains("FR"))
                System.Threading.Thread.CurrentThread.CurrentUICulture = currentUiCulture;


            string User = CDralalia.GetVal1();
            string Processor = CDralalia.GetVal2();

            CDralalia fs = new CDralalia(User, Processor);
            // A licence failure logs a localized message and stops startup with Failed, before any
            // ribbon or pane is created.
            if (!(fs.cDralaliaK()))
            {
                Log.Message(Resources.DicoLanguage.ms19, 1);
                return Result.Failed;
            }

            // When the RMEP product is running, this add-in only adds its ribbon and reloads
            // defaults from the RMEP install, then returns Cancelled so it registers no second
            // pane. For example, a version value of "22" gives C:\Program
            // Files\DRALALIA\DralaliaRMep_2022\SUPPORT\DLL\DorteLor.dll.
            if (FiPublicMethode.IsDralaliaRMEPLance())
            {
                _ribbon = CreateRibbonPanel(uiApp, true);
                FiPublicMethode.ReintialiseDefaultValues(@"C:\Program Files\DRALALIA\DralaliaRMep_20" + UIRmep.FiPublicSpecificVersionRevit.sRevitVersion4NormeBex + @"\SUPPORT\DLL\" + "DorteLor.dll");
                return Autodesk.Revit.UI.Result.Cancelled;
            }
            // These flags must be set before SetLiteMode builds the ribbon, so the ribbon and the
            // browser see the custom edition.
            FiPublicMethode.isLiteVersion = false;
            FiPublicMethode.IsCustomVersion = true;

            // SetLiteMode replaces the UI culture chosen above with plain "fr" or "en" before the
            // ribbon is created.
            if (!SetLiteMode(uiApp))
            { return Result.Cancelled; }


            _cachedUiCtrApp = uiApp;

            // This default title stays when the ini file is missing or when either custom key is
            // empty.
            string sTitle = "DorteLor Lite";


            if (!File.Exists(FiPublicMethode.sPathBiblioDralaliaIni))
            { Log.Message("Erreur 21265s:" + FiPublicMethode.sPathBiblioDralaliaIni, 1); }
            else
            {
                WelrarioRvt.Utils.FiIniFile inif = new WelrarioRvt.Utils.FiIniFile(FiPublicMethode.sPathBiblioDralaliaIni);
                FiPublicMethode.sCUSTOMNAME = inif.IniReadValue("CUSTOM", "CUSTOMNAME");
                FiPublicMethode.sCUSTOMETITLE = inif.IniReadValue("CUSTOM", "CUSTOMETITLE");
                // The custom title is used only when both CUSTOMNAME and CUSTOMETITLE are present.
                if (String.IsNullOrEmpty(FiPublicMethode.sCUSTOMNAME) || String.IsNullOrEmpty(FiPublicMethode.sCUSTOMETITLE))
                { Log.Message("Erreur 21265pq", 1); }
                else
                { sTitle = FiPublicMethode.sCUSTOMETITLE; }
            }




            try
            {
                DefaultMainPage = new MainPage();

                try
                {
                    // A failure here is only logged; registration below still runs with whatever
                    // paneId currently holds.
                    paneId = new DockablePaneId(DefaultMainPage.UserPreference.guidBrowser);
                }
                catch (Exception ex)
                {
                    Log.Message(ex, 1);

                }

                // Any registration error is shown to the user, but startup still goes on and
                // returns Succeeded.
                _cachedUiCtrApp.RegisterDockablePane(paneId, sTitle, DefaultMainPage);
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.ToString());
            }

            uiApp.ControlledApplication.ApplicationInitialized += new EventHandler<ApplicationInitializedEventArgs>(ApplicationInitialized);
            uiApp.ViewActivated += new EventHandler<ViewActivatedEventArgs>(application_ViewActivated);
            return Result.Succeeded;
        }

        ///<summary>
        /// Former handler of the ViewActivated event: adds the library paths of the application
        /// to the browser when no user preference file exists.
        /// <param name="sender"> Contained the new active view</param>
        /// <param name="e"> Not used</param>
        /// </summary>
        private void OLD_application_ViewActivated(object sender, ViewActivatedEventArgs e)
        {
            // Does nothing while the RMEP product is running.
            if (FiPublicMethode.IsDralaliaRMEPLance()) return;
            
            UIApplication uiapp = sender as UIApplication;
            if (uiapp == null)
            {
                Log.Message("Erreur 2124g1", 1);
                return;
            }
            this._Application = uiapp.Application;
            if (this._Application == null)
            {
                Log.Message("Erreur 212d4g1", 1);
                return;
            }
            // Library paths are seeded only when no preference file exists yet, which means only
            // on a first run.
            if (!System.IO.File.Exists(FiPublicMethode.sPathUserPreference))
            {


                IDictionary<String, String> personalPaths = this._Application.GetLibraryPaths();

                try {


                    foreach (KeyValuePair<String, String> entry in personalPaths)
                    {
                        // Library entries whose key contains "DETAIL" are skipped, in any letter
                        // case.
                        if (!entry.Key.ToUpper().Contains("DETAIL"))
                        {
                            string s = entry.Value;
                            if (!string.IsNullOrEmpty(s) & Directory.Exists(s))
                            {
                                FiPublicMethode.AddNewFamilyFolderToIni(s, Path.GetDirectoryName(s), true);
                                // The browser is reloaded after each folder is added, not once at
                                // the end.
                                DefaultMainPage.ChargerBFF();
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log.Message(ex, 0);
                }
            }
            if (DefaultMainPage != null)
            {
                try
                {
                    DefaultMainPage.DesactiverModeFamilleInsererDepuisExterieur();
                }
                catch (Exception exc) { Log.Message("Erreur 212d4g4 " + exc, 0); }
            }
        }

        ///<summary>
        /// Handles the ViewActivated event and stores the document of the active view.
        /// <param name="sender"> Contained the new active view</param>
        /// <param name="e"> Not used</param>
        /// </summary>
        private void application_ViewActivated(object sender, ViewActivatedEventArgs e)
        {
            // We are putting the document under the active view to NormeBex;
            FiPublicMethode.DocumentActuel = null;
            UIApplication uiapp = sender as UIApplication;
            if (uiapp == null)
            {
                Log.Message("Erreur 2124g1", 0);
                return;
            }
            Autodesk.Revit.ApplicationServices.Application app = uiapp.Application;
            if (app == null)
            {
                Log.Message("Erreur 212d4g2", 0);
                return;
            }
            UIDocument uidoc = uiapp.ActiveUIDocument;
            if (uidoc == null)
            {
                Log.Message("Erreur 212d4g3", 1);
                return;
            }
            FiPublicMethode.DocumentActuel = uidoc.Document;
            if (FiPublicMethode.DocumentActuel == null)
            {
                Log.Message("Erreur 212d4g4", 1);
                return;
            }
            if (DefaultMainPage != null)
            {
                try
                {
                    DefaultMainPage.DesactiverModeFamilleInsererDepuisExterieur();
                }
                catch (Exception exc) { Log.Message("Erreur 212d4g4 " + exc, 0); }
            }
        }




        ///<summary>
        /// Handles the ApplicationInitialized event.
        /// <param name="sender"> Not used</param>
        /// <param name="e"> Not used</param>
        /// </summary>
        private void ApplicationInitialized(object sender, ApplicationInitializedEventArgs e)
        {

            FiPublicMethode.IsDralaliaRMEPLance();
        }
        ///<summary>
        /// Handles the Shutdown event. Saves the favourites and the user preferences
        /// <param name="uiApp">UIControlledApplication controlling the revit application</param>
        /// <returns>Result code</returns>
        /// </summary>
        public Result OnShutdown(UIControlledApplication uiApp)
        {

            // Mirrors startup: when RMEP is running this add-in saved nothing of its own, so
            // shutdown is cancelled.
            if (FiPublicMethode.IsDralaliaRMEPLance())
            {
                return Result.Cancelled;
            }



            try
            {
                if (DefaultMainPage != null)
                {
                    // Favourites are saved before preferences. If SaveFavoris throws, the
                    // preferences are not saved and the result is Failed.
                    DefaultMainPage.SaveFavoris();
                    FiPublicMethode.SaveUserPreference(DefaultMainPage.UserPreference, FiPublicMethode.sPathUserPreference);
                }
                return Result.Succeeded;
            }
            catch (Exception ex)
            {
                Log.Message(ex, 1);
                return Result.Failed;
            }
        }

        /// <summary>
        /// Always returns true. A French Revit gets the "fr" culture and every other language gets
        /// "en"; the ribbon is then built under that culture.
        /// </summary>
        private bool SetLiteMode(UIControlledApplication application)
        {
            LanguageType rvtLang = application.ControlledApplication.Language;

            CultureInfo en = new CultureInfo("en");
            CultureInfo fr = new CultureInfo("fr");

            if (rvtLang == LanguageType.French)
            {
                System.Threading.Thread.CurrentThread.CurrentUICulture = fr;
            }
            else
            {
                System.Threading.Thread.CurrentThread.CurrentUICulture = en;
            }

            _ribbon = CreateRibbonPanel(application, false);
            return true;
        }

        /// <summary>
        /// The tab is matched by Id, ignoring case, and panels are taken from that tab. An error on
        /// one tab is swallowed and the next tab is tried. Returns null when nothing matches.
        /// </summary>
        private RibbonPanel GetRibonPanelByID(string idTab, string ribonName, UIControlledApplication application)
        {
            foreach (Autodesk.Windows.RibbonTab tabs in Autodesk.Windows.ComponentManager.Ribbon.Tabs)
            {
                try
                {
                    if (tabs.Id.ToUpper().Equals(idTab.ToUpper()))
                    {
                        foreach (RibbonPanel panel in application.GetRibbonPanels(tabs.Name))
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
        #endregion public methods

        #endregion ExtAPP methods

    }
}
