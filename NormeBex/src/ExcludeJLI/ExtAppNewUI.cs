/*
 * Starts the add-in as the full or lite edition, chosen by the current product. OnStartup runs two
 * licence checks around setting FiPublicMethode.isLiteVersion, then creates one MainPage. It
 * registers that page as a dockable pane titled by edition, records the browser display mode and
 * subscribes to ViewActivated. The handler keeps FiPublicMethode.DocumentActuel on the active
 * document, and OnShutdown saves favourites and user preferences from the static page.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using NormeBex.ExcludeWELRARIO;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls.Ribbon;
using UserApp = Autodesk.Revit.UI.UIApplication;
using UIRmep;

namespace NormeBex.ExcludeJLI
{
    [Transaction(TransactionMode.Manual)]
    public class ExtAppNewUI : IExternalApplication
    {
        /// <summary>
        /// Initialised to true and never reassigned in this class, so whether OnShutdown saves
        /// depends on DefaultMainPage.
        /// </summary>
        internal bool _RibbonExist = true;
        internal static DockablePaneId paneId;

        /// <summary>
        /// Copied from the page's user preferences once the page exists at startup.
        /// </summary>
        public int oldValueDisplayModeBrowser;

        /// <summary>
        /// Static so the view handler and OnShutdown share one instance; null when startup returned
        /// before creating it.
        /// </summary>
        internal static MainPage DefaultMainPage;

        public Result OnStartup(UIControlledApplication uiApp)
        {
            try
            {
                // The licence is checked twice. A failed first call (false) cancels before
                // anything is set. The second call (true) comes after the edition flag is set, and
                // its failure returns Failed.
                if (!WelrarioRvt.Functions.hasLicenceLevel2(false))
                {
                    return Result.Cancelled;
                }

                // Only the RmepDralalia product runs as the full edition. Every other product value
                // falls back to the lite edition.
                if (UIRmep.PublicValues.ActualProduct == EnumFiProduct.RmepDralalia)
                {
                    FiPublicMethode.isLiteVersion = false;
                }
                else
                {
                    FiPublicMethode.isLiteVersion = true;

                }
                if (!WelrarioRvt.Functions.hasLicenceLevel2(true))
                {
                    return Result.Failed;
                }


                try
                {

                    DefaultMainPage = new MainPage();

                    try
                    {
                        // If building the id throws, a message box is shown, the error is logged,
                        // and registration below still runs with whatever paneId holds.
                        paneId = new DockablePaneId(DefaultMainPage.UserPreference.guidBrowser);

                        // Initialise the dockable page
                        DockablePaneProviderData dockablePaneProviderData = new DockablePaneProviderData()
                        {
                            FrameworkElement = DefaultMainPage,
                            InitialState = new DockablePaneState()
                        };
                        dockablePaneProviderData.InitialState.DockPosition = DockPosition.Tabbed;
                        dockablePaneProviderData.InitialState.TabBehind = DockablePanes.BuiltInDockablePanes.PropertiesPalette;
                    }
                    catch (Exception ex)
                    {
                        System.Windows.Forms.MessageBox.Show(ex.Message);
                        Log.Message(ex, 1);
                    }
                    // The lite registration has no try of its own, so its failure goes to the
                    // catch below. That returns Failed before ViewActivated is subscribed. The
                    // full edition catches its own failure, shows it and carries on.
                    if (FiPublicMethode.isLiteVersion)
                    {
                        uiApp.RegisterDockablePane(paneId, "DorteLor - Lite", DefaultMainPage);
                    }
                    else
                    {
                        try
                        {
                            uiApp.RegisterDockablePane(paneId, "DorteLor", DefaultMainPage);
                            Log.Message("Registrable dock panel from ExtAPP=" + paneId.Guid, 0);
                        }
                        catch (Exception ex)
                        {
                            System.Windows.Forms.MessageBox.Show(ex.Message);
                        }
                    }

                    oldValueDisplayModeBrowser = DefaultMainPage.UserPreference.DisplayModeBrowser;

                    // Subscribed last, so only a startup that reaches Succeeded tracks view
                    // changes.
                    uiApp.ViewActivated += new EventHandler<Autodesk.Revit.UI.Events.ViewActivatedEventArgs>(application_ViewActivated);
                    return Result.Succeeded;
                }
                catch (Exception ex)
                {
                    Log.Message(ex, 1);
                    return Result.Failed;
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the licence checks or the edition test end here and return
                // Cancelled; later failures return Failed from the inner catch.
                Log.Message(ex, 1);
                return Result.Cancelled;
            }
            
        }

        /// <summary>
        /// DocumentActuel is cleared first, so any early return leaves it null, not stale. The
        /// UIApplication, its Application, the active UI document and its Document are checked in
        /// turn, each with its own log code. Only then is
        /// DesactiverModeFamilleInsererDepuisExterieur called on the page, and an exception from
        /// that call is logged.
        /// </summary>
        private void application_ViewActivated(object sender, Autodesk.Revit.UI.Events.ViewActivatedEventArgs e)
        {
            FiPublicMethode.DocumentActuel = null;
            UserApp uiApp = sender as UserApp;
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

        /// <summary>
        /// When startup returned before DefaultMainPage was created, saving is skipped.
        /// </summary>
        public Result OnShutdown(UIControlledApplication uiApp)
        {
            if (!_RibbonExist || DefaultMainPage == null)
            {
                return Result.Cancelled;
            }
            try
            {
                // Favourites are saved before preferences, so an exception in SaveFavoris skips
                // the preference save. The error is shown in a message box, not logged, and Failed
                // is returned.
                DefaultMainPage.SaveFavoris();
                FiPublicMethode.SaveUserPreference(DefaultMainPage.UserPreference, FiPublicMethode.sPathUserPreference);

                return Result.Succeeded;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
                return Result.Failed;
            }
        }
    }
}
