/*
 * Revit external application that chooses lite or full mode from the presence of two DLLs and puts
 * its ribbon buttons in a panel for that mode. Lite mode needs a 64-bit OS and a passing licence
 * check; it starts an external program and creates a new panel. Full mode needs an existing tab
 * and an existing panel in another tab. Both modes then create the main page, register it as a
 * dockable pane and hook ViewActivated. That handler keeps FiPublicMethode.DocumentActuel pointing
 * at the active document, and OnShutdown saves favourites and preferences unless startup stopped
 * early.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Interop;
using System.Windows.Controls;
using Microsoft.Win32;
using System.Security.AccessControl;
using System.Diagnostics;

using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.ApplicationServices;


namespace NormeBex.ExcludeWELRARIO
{
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    public partial class ExtAppWithBUtton : Autodesk.Revit.UI.IExternalApplication
    {
        /// <summary>
        /// Starts true and is cleared only when full mode finds the required tab missing, which
        /// makes OnShutdown skip saving.
        /// </summary>
        internal bool _RibbonExist = true;
        #region Dockable panel

        /// <summary>
        /// Static pane id taken from the user-preference GUID; registration uses it even when
        /// building it threw, in which case it keeps its previous value.
        /// </summary>
        internal static DockablePaneId paneId;

        /// <summary>
        /// Copy of the page's DisplayModeBrowser taken at startup; it stays 0 if startup ends
        /// before the page is created.
        /// </summary>
        public int oldValueDisplayModeBrowser = 0;

        #endregion Dockable panel
        #region Main page
        /// <summary>
        /// The default/main/first page
        /// </summary>
        internal static MainPage DefaultMainPage = null;













        #endregion Main page
        #region IExternalApplication members

        public Autodesk.Revit.UI.Result OnStartup(UIControlledApplication uiApp)
        {

            // Lite mode is chosen only when neither DLL exists in the DLL directory. If either is
            // present this block is skipped, and the full-mode checks below apply unless
            // isLiteVersion is already true.
            string sFisarmepDllFilePath = Path.Combine(FiPublicMethode.sPathRepertoireDll, "DralaliaRMep.dll");
            string sUIRmepDllFilePath = Path.Combine(FiPublicMethode.sPathRepertoireDll, "UIRmep.dll");
            if (!File.Exists(sUIRmepDllFilePath) && !File.Exists(sFisarmepDllFilePath))
            { FiPublicMethode.isLiteVersion = true;
                // Return Success or Failed
                if (SetLiteMode(uiApp) == false)
                    return Autodesk.Revit.UI.Result.Cancelled;
            }

            // In full mode the DRALALIA tab must already exist; otherwise the add-in fails without
            // creating any pane.
            if (!FiPublicMethode.isLiteVersion && !WelrarioRvt.RvtFunctions.IsRibbonTabExist("DRALALIA"))
            {
                _RibbonExist = false;
                return Result.Failed;
            }

            
            // Full mode only; on the lite path, SetLiteMode has already created and filled its own
            // panel.
            if (FiPublicMethode.isLiteVersion == false)
            {
                try
                {

                    // In full mode the buttons go into the existing "NormeBex" panel of the
                    // "Dralalia RMEP" tab. If that panel is not found, startup is cancelled.
                    Autodesk.Revit.UI.RibbonPanel ribbonNormeBex = GetRibonPanel("Dralalia RMEP", "NormeBex", uiApp);


                    if (ribbonNormeBex == null)
                    {
                        System.Windows.Forms.MessageBox.Show("Error initialisation ribbonNormeBex.");
                        return Result.Cancelled;
                    }
                    else
                    {
                        CreateRibbonPanel(ribbonNormeBex);
                    }
                }
                catch (Exception exc)
                {
                    // Any exception during the panel lookup or button creation fails startup
                    // before the main page exists, so OnShutdown skips saving.
                    System.Windows.MessageBox.Show(exc.ToString());
                    return Result.Failed;
                }

            }




            try
            {
                // From here both modes share the same page and pane setup; an exception outside
                // the inner try blocks shows a message box and fails startup.
                DefaultMainPage = new MainPage();
                try
                {
                    // If the preference GUID cannot form an id, the error is shown and logged, and
                    // registration below still runs with paneId's previous value.
                    paneId = new DockablePaneId(DefaultMainPage.UserPreference.guidBrowser);

                    DockablePaneProviderData data = new DockablePaneProviderData();
                    data.FrameworkElement = DefaultMainPage;
                    data.InitialState = new DockablePaneState();
                    data.InitialState.DockPosition = DockPosition.Tabbed;
                    data.InitialState.TabBehind = Autodesk.Revit.UI.DockablePanes.BuiltInDockablePanes.PropertiesPalette;

                }
                catch (Exception exc)
                {
                    System.Windows.Forms.MessageBox.Show(exc.Message);
                    Log.Message(exc, 0);
                }


                // The modes differ in pane title and in error handling. A failed lite registration
                // reaches the outer catch and fails startup; a failed full-mode registration is
                // only shown, and startup still succeeds without a pane.
                if (FiPublicMethode.isLiteVersion == true)
                {
                    uiApp.RegisterDockablePane(paneId, "DorteLor - Lite", DefaultMainPage);

                }
                else
                {
                    try
                    {
                        
                        uiApp.RegisterDockablePane(paneId, "DorteLor", DefaultMainPage);
                        Log.Message("Registrable dock panel=" + paneId.Guid, 0);
                    }
                    catch (Exception exc)
                    {
                        System.Windows.Forms.MessageBox.Show(exc.Message);
                    }

                }

                // Snapshot of the display mode as loaded at startup, kept in a public field.
                oldValueDisplayModeBrowser = DefaultMainPage.UserPreference.DisplayModeBrowser;

                // ViewActivated is hooked only when startup reaches this point, in either mode.
                uiApp.ViewActivated += new EventHandler<Autodesk.Revit.UI.Events.ViewActivatedEventArgs>(application_ViewActivated);

                return Result.Succeeded;
            }
            catch (Exception exc)
            {
                System.Windows.MessageBox.Show(exc.ToString());
                return Result.Failed;
            }
        }
        private void application_ViewActivated(object sender, Autodesk.Revit.UI.Events.ViewActivatedEventArgs e)
        {
            // Cleared first so that every early return below leaves DocumentActuel null instead of
            // pointing at the previously active document.
            FiPublicMethode.DocumentActuel = null;

            UIApplication UiApplication = sender as UIApplication;
            if (UiApplication == null) { Log.Message("Erreur 2124g1", 0); return; }

            Autodesk.Revit.ApplicationServices.Application app = UiApplication.Application;
            if (app == null) { Log.Message("Erreur 212d4g2", 0); return; }

            UIDocument uIDocument = UiApplication.ActiveUIDocument;
            if (uIDocument == null) { Log.Message("Erreur 212d4g3", 1); return; }

            FiPublicMethode.DocumentActuel = uIDocument.Document;
            if (FiPublicMethode.DocumentActuel == null) { Log.Message("Erreur 212d4g4", 1); return; }

            // DefaultMainPage is static and null when startup stopped before creating it; an
            // exception from the page call is logged and kept out of Revit's event.
            if (DefaultMainPage != null)
            {
                try
                {
                    DefaultMainPage.DesactiverModeFamilleInsererDepuisExterieur();
                }
                catch (Exception exc)
                {
                    Log.Message("Erreur 212d4g4 " + exc, 0);
                }
            }
        }

        bool SetLiteMode(UIControlledApplication application)
        {
            // Checks run in this order: 64-bit operating system, then the licence. Each failure
            // shows a dialog and returns false so that OnStartup cancels; only after both pass are
            // the external program started and the panel created.
            if(System.Environment.Is64BitOperatingSystem== false)
            {
                TaskDialog.Show("Fisarmep", "DralaliaRMEP n'est pas compatible avec l'architecture 32bits !");
                return false;
            }

            // The two values go into the licence object, and cDralaliaK returning false stops lite
            // startup.
            string sKey1Live = WelrarioRvt.Utils.CDralalia.GetVal1();
            string sResultatKR1 = WelrarioRvt.Utils.CDralalia.GetVal2();
            WelrarioRvt.Utils.CDralalia cryptee = new WelrarioRvt.Utils.CDralalia(sKey1Live, sResultatKR1);
            if (cryptee.cDralaliaK() == false)
            {
                TaskDialog.Show("Dralalia", "Erreur de licence DRALALIA , vérifiez que vous avez lancé  Revit depuis le raccourci NormeBex.");
                return false;
            }

           // File.Exists resolves this relative name against the current working directory; when
           // the file is missing, a dialog is shown and startup still continues.
           string sFisawin = "fisalive.exe";
            if (System.IO.File.Exists(sFisawin))
            {
                System.Diagnostics.Process.Start(sFisawin);
            }
            else
            {
                FiTaskDialog.Show(sFisawin+ "   n'existe pas!", "", "Dralalia");
            }


            // In lite mode a new "NormeBex" panel is created on the Add-Ins tab. Creating it twice
            // would throw.
            Autodesk.Revit.UI.RibbonPanel ribbonNormeBex = application.CreateRibbonPanel("NormeBex");
            // Fills the new panel through the same CreateRibbonPanel(RibbonPanel) overload that
            // full mode uses.
            CreateRibbonPanel(ribbonNormeBex);


            return true;
        }

        public Autodesk.Revit.UI.Result OnShutdown(UIControlledApplication uiApp)
        {
            // When startup failed or was cancelled before DefaultMainPage was created, for lack of
            // the ribbon tab, a licence or the panel, saving is skipped.
            if (_RibbonExist == false || DefaultMainPage == null)
                return Result.Cancelled;
            
            // Favourites are saved before preferences; if SaveFavoris throws, preferences are not
            // written, the error is shown in a message box and Failed is returned.
            try
            {
                DefaultMainPage.SaveFavoris();
                FiPublicMethode.SaveUserPreference(DefaultMainPage.UserPreference, FiPublicMethode.sPathUserPreference);
                return Result.Succeeded;
            }
            catch (Exception e)
            {
                System.Windows.MessageBox.Show(e.ToString());
                return Result.Failed;
            }
        }

        #endregion IExternalApplication members



        #region GetRibonPanel

        Autodesk.Revit.UI.RibbonPanel GetRibonPanel(string tabName, string ribonName, UIControlledApplication application)
        {
            // Tabs are matched on their display name ignoring case, but the panel list is
            // requested with tabName exactly as passed. An exception within a tab is swallowed and
            // the loop moves on, and null means no panel matched.
            foreach (Autodesk.Windows.RibbonTab tab in Autodesk.Windows.ComponentManager.Ribbon.Tabs)
            {
                try
                {
                    if (tab.Name.ToUpper().Equals(tabName.ToUpper()))
                    {
                        foreach (Autodesk.Revit.UI.RibbonPanel panel in application.GetRibbonPanels(tabName))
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

            // Lazily cached in a static; for example, an assembly in D:\Addins yields
            // D:\Addins\Resources\.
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
                sm_assemblyPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            }
            return sm_assemblyPath;
        }
        private System.Windows.Media.ImageSource BmpImageSource(string embeddedPath)
        {
            // embeddedPath must be the full manifest resource name; a missing resource gives a
            // null stream and the decoder throws. Only the first frame is returned.
            return new System.Windows.Media.Imaging.BmpBitmapDecoder(
              GetType().Assembly.GetManifestResourceStream(embeddedPath),
              System.Windows.Media.Imaging.BitmapCreateOptions.PreservePixelFormat,
              System.Windows.Media.Imaging.BitmapCacheOption.Default
            ).Frames[0];
        }
        #endregion shared members

        #region private fields
        /// <summary>
        /// Static caches for this class, separate from ExtAppStore's fields of the same names;
        /// filled on first use and never reset.
        /// </summary>
        static string sm_assemblyPath = null;
        static string sm_appResourcePath = null;
        #endregion private fields
    }
}
