/*
 * Starts and stops the ZALSAREN-branded edition. OnStartup marks FiPublicMethode as that edition
 * and looks up an existing ribbon panel to add its controls to. It then creates one MainPage and
 * registers it as a dockable pane. No view handler is attached here. OnShutdown saves favourites
 * and preferences from the static page. Private helpers resolve the assembly and resource folders,
 * caching them in static fields, and decode an embedded BMP into an image source.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using NormeBex.ExcludeWELRARIO;
using System;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Ribbon;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using UserApp = Autodesk.Revit.UI.UIApplication;
using UIRmep;

namespace NormeBex.ExcludeJLI
{
    [Transaction(TransactionMode.Manual)]
    public partial class ExtAppZalsaren_V2 : IExternalApplication
    {
        /// <summary>
        /// Cached before any check, so it is set even when startup cancels.
        /// </summary>
        public static UIControlledApplication _cachedUiCtrApp;

        public bool _RibbonExist = true;

        public static DockablePaneId paneId;

        public int oldValueDisplayModeBrowser;

        public static MainPage DefaultMainPage;

        public Result OnStartup(UIControlledApplication uiApp)
        {
            // Set first, so the flag stays true even when the panel lookup below fails and startup
            // cancels.
            FiPublicMethode.IsZalsarenRmep = true;
            _cachedUiCtrApp = uiApp;
            try
            {
                // Looks up an existing panel named "NormeBex" on the tab whose name comes from the
                // UI resource dictionary. Tab and panel names are compared without regard to case.
                RibbonPanel ribbonPanel = GetRibonPanel(UIRmep.Resources.UIDicoLanguage.titleTab1Zalsaren, "NormeBex", uiApp);
                
                // Without the panel nothing else is created. DefaultMainPage stays null, so
                // OnShutdown skips saving.
                if (ribbonPanel == null)
                {
                    System.Windows.Forms.MessageBox.Show("Error initialisation ribbonNormeBex.");
                    return Result.Cancelled;
                }

                // The controls go into the panel found above; no new panel is created here.
                CreateRibbonPanel(ribbonPanel);


                DefaultMainPage = new MainPage();

                try
                {
                    // If building the id throws, a message box is shown, the error is logged at
                    // level 0, and registration below still goes ahead.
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
                    Log.Message(ex, 0);
                }
                // A registration failure only shows a message box; startup still returns
                // Succeeded.
                try
                {
                    uiApp.RegisterDockablePane(paneId, "ZALSAREN BIM Objects", DefaultMainPage);
                }
                catch (Exception ex)
                {
                    System.Windows.Forms.MessageBox.Show(ex.Message);
                }

                oldValueDisplayModeBrowser = DefaultMainPage.UserPreference.DisplayModeBrowser;

                return Result.Succeeded;
            }
            catch (Exception ex)
            {
                // Catches exceptions from the panel lookup, from filling the panel or from the
                // MainPage constructor, and returns Failed.
                MessageBox.Show(ex.ToString());
                return Result.Failed;
            }
        }

        public Result OnShutdown(UIControlledApplication uiApp)
        {
            // _RibbonExist is only ever initialised to true in this class; a startup cancelled
            // before DefaultMainPage was created, for lack of the ribbon panel, skips saving.
            if (!_RibbonExist || DefaultMainPage == null)
            {
                return Result.Cancelled;
            }
            try
            {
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

        /// <summary>
        /// Unlike the Id match in the lite class, tabs are matched by Name. The panel list is
        /// requested with the caller's tabName, and the first panel whose name matches is returned.
        /// An exception within one tab is swallowed and the search continues; null means no match.
        /// </summary>
        private RibbonPanel GetRibonPanel(string tabName, string ribonName, UIControlledApplication application)
        {
            foreach (Autodesk.Windows.RibbonTab tabTemp in Autodesk.Windows.ComponentManager.Ribbon.Tabs)
            {
                try
                {
                    if (tabTemp.Name.ToUpper().Equals(tabName.ToUpper()))
                    {
                        foreach (RibbonPanel panelTemp in application.GetRibbonPanels(tabName))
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

        /// <summary>
        /// Cache for GetAssemblyPath, filled on first use.
        /// </summary>
        static string sm_assemblyPath;
        /// <summary>
        /// Built once from the assembly directory. For example, a directory D gives D\Resources\
        /// with a trailing backslash, ready for a file name to be appended.
        /// </summary>
        private string GetApplicationResourcesPath()
        {
            if (string.IsNullOrEmpty(sm_appResourcePath))
                sm_appResourcePath = this.GetAssemblyPath() + "\\Resources\\";
            return sm_appResourcePath;
        }

        /// <summary>
        /// The directory part of the executing assembly's Location, computed on the first call and
        /// then reused.
        /// </summary>
        private string GetAssemblyPath()
        {
            if (string.IsNullOrEmpty(sm_assemblyPath))
                sm_assemblyPath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
            return sm_assemblyPath;
        }

        /// <summary>
        /// The argument is a manifest resource name. A name missing from the manifest gives a null
        /// stream, which the decoder rejects. Only the first frame is returned, with its pixel
        /// format kept.
        /// </summary>
        private ImageSource BmpImageSource(string embeddedPath)
        {
            return new BmpBitmapDecoder(this.GetType().Assembly.GetManifestResourceStream(embeddedPath), BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default).Frames[0];
        }

        /// <summary>
        /// Cache for GetApplicationResourcesPath, filled on first use.
        /// </summary>
        static String sm_appResourcePath;

    }
}
