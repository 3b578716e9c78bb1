/*
 * Starts and stops the lite edition of the Revit add-in. OnStartup sets the UI culture and runs a
 * licence check. If the full product is already running, it only adds a ribbon panel and cancels.
 * Otherwise it builds the lite ribbon, creates one MainPage and registers it as a dockable pane.
 * Static fields hold the controlled application, the pane id and the page, so the ViewActivated
 * handler can keep FiPublicMethode.DocumentActuel pointing at the active document. OnShutdown uses
 * them too, to save favourites and user preferences from that page.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using NormeBex.ExcludeWELRARIO;
using System;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Ribbon;
using Autodesk.Revit.UI.Events;

namespace NormeBex.ExcludeJLI
{
    [Transaction(TransactionMode.Manual)]
    public partial class ExtAppLite : IExternalApplication
    {
        /// <summary>
        /// Assigned only on the lite path, after the licence and product checks have passed; the
        /// pane is registered through it.
        /// </summary>
        internal static UIControlledApplication _cachedUiCtrApp;

        /// <summary>
        /// Comes from the GUID stored in the main page's user preferences, so the pane keeps the
        /// same id across sessions while that preference is unchanged.
        /// </summary>
        internal static DockablePaneId paneId;

        internal RibbonPanel _ribbon;
        internal Autodesk.Revit.ApplicationServices.Application _Application;

        /// <summary>
        /// Static so the view handler and OnShutdown reach the same page instance; it stays null
        /// when startup returns before the page is built.
        /// </summary>
        internal static MainPage DefaultMainPage;

        public Result OnStartup(UIControlledApplication uiApp)
        {
            System.Globalization.CultureInfo actualCultureInfo = WelrarioRvt.RvtFunctions.GetLanguageInterfaceRevit(uiApp, false);
            Log.Message("actualCultureInfo " + actualCultureInfo.DisplayName.ToUpper(), 0);
            // The test is a substring match on the upper-cased display name, so any name
            // containing FR keeps the thread's current UI culture; any other culture is applied so
            // resource strings follow Revit's language.
            if (!actualCultureInfo.DisplayName.ToUpper().Contains("FR"))
            {
                Thread.CurrentThread.CurrentUICulture = actualCultureInfo;
            }

            string val1 = WelrarioRvt.Utils.CDralalia.GetVal1();
            string val2 = WelrarioRvt.Utils.CDralalia.GetVal2();

            // The licence check runs before any ribbon, pane or handler exists, so a failure
            // leaves nothing to undo beyond the logged message.
            WelrarioRvt.Utils.CDralalia cfisa = new WelrarioRvt.Utils.CDralalia(val1, val2);
            if (!cfisa.cDralaliaK())
            {
                Log.Message(Resources.DicoLanguage.ms19, 1);
                return Result.Failed;
            }

            // When the other product is already running, this add-in only adds a ribbon panel,
            // repoints its defaults at that product's DorteLor.dll, and cancels. No pane or events
            // are registered.
            if (FiPublicMethode.IsDralaliaRMEPLance())
            {
                _ribbon = CreateRibbonPanel(uiApp, true);
                // The folder name joins "20" with the two-digit version string. For example, "21"
                // gives DralaliaRMep_2021.
                FiPublicMethode.ReintialiseDefaultValues("C:\\Program Files\\DRALALIA\\DralaliaRMep_20" + UIRmep.FiPublicSpecificVersionRevit.sRevitVersion4NormeBex + "\\SUPPORT\\DLL\\DorteLor.dll");
                return Result.Cancelled;
            }
            else
            {
                // The lite flag is set before the ribbon is built, so code run from here on sees
                // the lite edition.
                FiPublicMethode.isLiteVersion = true;

                if (!SetLiteMode(uiApp))
                {
                    return Result.Cancelled;
                }
            }

            _cachedUiCtrApp = uiApp;

            try
            {

                // A failure anywhere in this outer try only shows a message box. The handlers
                // below are still attached and Succeeded is still returned, so the handlers and
                // OnShutdown check DefaultMainPage for null.
                DefaultMainPage = new MainPage();
                try
                {
                    // If building the id throws, the error is logged and registration still goes
                    // ahead with whatever paneId holds.
                    paneId = new DockablePaneId(DefaultMainPage.UserPreference.guidBrowser);
                }
                catch (Exception ex)
                {
                    Log.Message(ex, 1);
                }
                _cachedUiCtrApp.RegisterDockablePane(paneId, "DorteLor Lite", DefaultMainPage);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
            // The ApplicationInitialized handler only repeats the product test and discards its
            // result.
            uiApp.ControlledApplication.ApplicationInitialized += new EventHandler<Autodesk.Revit.DB.Events.ApplicationInitializedEventArgs>(ApplicationInitialized);
            uiApp.ViewActivated += new EventHandler<Autodesk.Revit.UI.Events.ViewActivatedEventArgs>(application_ViewActivated);

            return Result.Succeeded;
        }
        /// <summary>
        /// DocumentActuel is cleared first, so each early return leaves it null rather than
        /// pointing at a previous document. Each missing link in the chain logs its own code: the
        /// application at level 0, the UI document or document at level 1. Only when all are
        /// present does the page get DesactiverModeFamilleInsererDepuisExterieur, and an exception
        /// from it is logged, not rethrown.
        /// </summary>
        private void application_ViewActivated(object sender, Autodesk.Revit.UI.Events.ViewActivatedEventArgs e)
        {
            FiPublicMethode.DocumentActuel = null;
            UIApplication uiApp = sender as UIApplication;
            if (uiApp == null)
            {
                Log.Message("Erreur 2124g1", 0);
                return;
            }

            Autodesk.Revit.ApplicationServices.Application docApp = uiApp.Application;
            if (docApp == null)
            {
                Log.Message("Erreur 212d4g2", 0);
                return;
            }
            Autodesk.Revit.UI.UIDocument actDoc = uiApp.ActiveUIDocument;
            if (actDoc == null)
            {
                Log.Message("Erreur 212d4g3", 1);
                return;
            }
            FiPublicMethode.DocumentActuel = actDoc.Document;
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
                catch (Exception ex)
                {
                    Log.Message("Erreur 212d4g4 " + ex, 0);
                }
            }
        }

        private void ApplicationInitialized(object sender, Autodesk.Revit.DB.Events.ApplicationInitializedEventArgs e)
        {
            FiPublicMethode.IsDralaliaRMEPLance();
        }

        /// <summary>
        /// The same product test as at startup; when it reports the other product, nothing is saved
        /// and Cancelled is returned.
        /// </summary>
        public Result OnShutdown(UIControlledApplication uiApp)
        {
            if (FiPublicMethode.IsDralaliaRMEPLance())
            {
                return Result.Cancelled;
            }
            try
            {
                if (DefaultMainPage != null)
                {
                    // Favourites are saved before preferences. An exception in SaveFavoris skips
                    // the preference save, and either failure is logged and returns Failed.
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
        /// Builds the lite ribbon panel, stores it in _ribbon and then returns true.
        /// </summary>
        private bool SetLiteMode(UIControlledApplication application)
        {
            _ribbon = CreateRibbonPanel(application, false);
            return true;
        }

        /// <summary>
        /// Matches tabs by Id ignoring case, then searches the panels of the matched tab. Returns
        /// null when nothing matches.
        /// </summary>
        private RibbonPanel GetRibonPanelByID(string idTab, string ribonName, UIControlledApplication application)
        {
            // Tabs come from the Autodesk.Windows ribbon and are matched by Id. The Revit API is
            // then asked for that tab's panels by its Name, and the first panel whose name matches
            // is returned. An exception inside one tab is swallowed and the search moves on. For
            // example, a null idTab throws on every tab, and the method returns null.
            foreach (Autodesk.Windows.RibbonTab tabTemp in Autodesk.Windows.ComponentManager.Ribbon.Tabs)
            {
                try
                {
                    if (tabTemp.Id.ToUpper().Equals(idTab.ToUpper()))
                    {
                        foreach (RibbonPanel panelTemp in application.GetRibbonPanels(tabTemp.Name))
                        {
                            if (panelTemp.Name.ToUpper().Equals(ribonName.ToUpper()))
                            {
                                return panelTemp;
                            }
                        }
                    }
                }
                catch { }

            }
            return null;
        }
    }
}
