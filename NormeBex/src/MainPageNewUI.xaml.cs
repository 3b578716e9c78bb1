/*
 * WPF page that Revit hosts as a dockable pane. The constructor loads user preferences and adds a
 * LITE suffix to the title in the lite edition. ChargerBFF rebuilds the list of Bible objects from
 * the configured library folders. It skips any folder that CanReadAllfolders rejects, then shows
 * the resulting count. SetupDockablePane gives the page to Revit as the pane content, tabbed
 * behind the Properties palette.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Autodesk.Revit.UI;
using System.Windows.Controls.Ribbon;
using UIControls;
using System.Xml.Serialization;
using UIRmep;

namespace NormeBex
{
    /// <summary>
    /// Interaction logic for MainPageNewUI.xaml
    /// </summary>
    public partial class MainPageNewUI : Page, IDockablePaneProvider
    {
        List<Bible> m_ListProjet = new List<Bible>();

        public UserPreference UserPreference { get; private set; }

        private DataManager m_DataManager;
        public MainPageNewUI()
        {
            InitializeComponent();
            if (FiPublicMethode.isLiteVersion)
            {
                this.Title = this.Title + " LITE";
            }
            UserPreference = FiPublicMethode.LoadUserPreference(FiPublicMethode.sPathUserPreference);
        }

        public void ChargerBFF()
        {
            List<string> lstPath = new List<string>();

            lstPath.AddRange(FiPublicMethode.GetlistBibliotheque(false));

            // Cleared first, so calling ChargerBFF again rebuilds the list instead of adding
            // duplicates.
            m_ListProjet.Clear();
            foreach (string pathfolder in lstPath)
            {

                if (FiPublicMethode.CanReadAllfolders(pathfolder, true) == false)
                {
                    continue;
                }
                // One Bible for each folder that passed the read check.
                Bible bible = new Bible(pathfolder);

                m_ListProjet.Add(bible);
            }

            System.Windows.Forms.MessageBox.Show(m_ListProjet.Count.ToString());
        }

        /// <summary>
        /// Revit calls this from IDockablePaneProvider when the pane is registered; the
        /// InitialState set here applies only to that first placement.
        /// </summary>
        public void SetupDockablePane(DockablePaneProviderData data)
        {
            data.FrameworkElement = this;
            data.InitialState = new DockablePaneState();
            data.InitialState.DockPosition = DockPosition.Tabbed;
            data.InitialState.TabBehind = DockablePanes.BuiltInDockablePanes.PropertiesPalette;

        }
    }
}
