/*
 * Starts and stops a Revit add-in that shows a MainPage in a dockable pane. OnStartup runs two
 * licence checks and picks the lite or full edition from the running product. It then builds the
 * pane id from the GUID stored in the user preferences, registers the pane under a title that
 * depends on the edition, and subscribes to ViewActivated. The static DefaultMainPage links the
 * three members: the view handler keeps FiPublicMethode.DocumentActuel on the active view's
 * document and resets the page's insertion mode, and OnShutdown writes the page's preferences back
 * to disk.
 */
using System;
using System.Windows;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.ApplicationServices;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using WelrarioRvt;
using WelrarioRvt.Utils;
using UIRmep;
namespace NormeBex.ExcludeWELRARIO
{
    [TransactionAttribute(TransactionMode.Manual)]
    public class ExtApp : IExternalApplication
    {
        #region varibales members

        #region public variables membrers

        /// <summary>
        /// Dockable Pane Browser Id
        /// </summary>
        internal static DockablePaneId paneId;

        /// <summary>
        /// Snapshot of DisplayModeBrowser taken near the end of a successful startup; it stays 0 if
        /// startup returns before that point.
        /// </summary>
        public int oldValueDisplayModeBrowser = 0;

        #endregion public variables membrers

        #region internal variables member

        /// <summary>
        /// Static so the ViewActivated handler and OnShutdown reach the page OnStartup registered;
        /// it stays null if startup fails before building it, and both of them check for that.
        /// </summary>
        internal static MainPage DefaultMainPage;
        /// <summary>
        /// When false, OnShutdown returns Cancelled and writes no preferences.
        /// </summary>
        internal bool _RibbonExist = true;
        #endregion internal variables member
        #endregion varibales members

        #region ExtAPP methods
        #region public methods
        ///<summary>
        /// Checks the licence and registers the family browser dockable pane
        /// </summary>
        public Result OnStartup(UIControlledApplication uiApp)
        {
            try
            {
                // The first check passes false and a failure cancels startup; the second check
                // passes true and a failure returns Failed instead.
                if (!Functions.hasLicenceLevel2(false))
                { return Result.Cancelled; }

                // Only the RmepDralalia product gets the full edition; any other product sets the
                // lite flag, which later chooses the pane title.
                if (PublicValues.ActualProduct == EnumFiProduct.RmepDralalia)
                    FiPublicMethode.isLiteVersion = false;
                else
                {
                    FiPublicMethode.isLiteVersion = true;
                }

                if (!Functions.hasLicenceLevel2(true))
                { return Result.Failed; }
            }
            catch (Exception ex)
            {
                // An exception from the licence checks or the product lookup is logged and cancels
                // startup, so no pane is registered.
                Log.Message(ex, 1);
                return Result.Cancelled;
            }

            try
            {
                DefaultMainPage = new MainPage();
                try
                {
                    // If reading the GUID throws, the error is shown and logged, and registration
                    // below still runs with whatever paneId already holds.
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
                    Log.Message(ex, 1);

                }
                // The lite registration has no local try, so an error there reaches the outer
                // catch and returns Failed; an error on the full registration only shows a message
                // and startup carries on.
                if (FiPublicMethode.isLiteVersion)
                { uiApp.RegisterDockablePane(paneId, "DorteLor - Lite", DefaultMainPage); }
                else
                {
                    try
                    {
                        uiApp.RegisterDockablePane(paneId, "DorteLor", DefaultMainPage);
                        Log.Message("Registrable dock panel from ExtAPP=" + paneId.Guid.ToString(), 0);
                    }
                    catch (Exception exc)
                    {
                        System.Windows.Forms.MessageBox.Show(exc.Message);
                    }
                }

                oldValueDisplayModeBrowser = DefaultMainPage.UserPreference.DisplayModeBrowser;

                // Subscribed last, so a startup that returns early leaves no handler attached.
                uiApp.ViewActivated += new EventHandler<ViewActivatedEventArgs>(application_ViewActivated);

                return Result.Succeeded;
            }
            catch (Exception ex)
            { Log.Message(ex, 1); return Result.Failed; }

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
            // DocumentActuel was cleared just above, so every early return below leaves it null
            // rather than pointing at the previous view's document.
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
                    // Errors are logged and swallowed so they never propagate out of Revit's
                    // event.
                    DefaultMainPage.DesactiverModeFamilleInsererDepuisExterieur();
                }
                catch (Exception exc) { Log.Message("Erreur 212d4g4 " + exc, 0); }
            }
        }
        ///<summary>
        /// Handles the Shutdown event. Saves the user preferences
        /// <param name="uiApp">UIControlledApplication controlling the revit application</param>
        /// <returns>Result code</returns>
        /// </summary>
        public Result OnShutdown(UIControlledApplication uiApp)
        {

            if (!this._RibbonExist)
            { return Result.Cancelled; }

            try
            {
                if (DefaultMainPage != null)
                    FiPublicMethode.SaveUserPreference(DefaultMainPage.UserPreference, FiPublicMethode.sPathUserPreference);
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

    }
}
