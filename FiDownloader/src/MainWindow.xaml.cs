using System.ComponentModel;
using System.IO;
using System.Windows;

namespace FiDownloader
{
    /// <summary>
    /// Downloads the package when it opens, then lets the user choose the family to insert.
    /// </summary>
    public partial class MainWindow : Window
    {
        private FiZip m_FiZip;

        public MainWindow()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            m_FiZip = new FiZip(PublicValues.Uri_Principal, this);
            m_FiZip.DownloadFile();
        }

        /// <summary>
        /// Writes the full path of the chosen family into the result file.
        /// </summary>
        private void btInserer_Click(object sender, RoutedEventArgs e)
        {
            NormeBex.FamilyItem familyItem = listView.SelectedItems.Count > 0 ? listView.SelectedItems[0] as NormeBex.FamilyItem : null;
            if (familyItem == null)
            {
                return;
            }
            File.WriteAllText(PublicValues.sPathResultFile, familyItem.fileInfo.FullName);
            // The window closes while the application shuts down: its closing must not change the exit code.
            Closing -= Window_Closing;
            PublicValues.ExitAppli(FiExitCode.NORMAL_OK);
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (m_FiZip != null)
            {
                m_FiZip.CancelDownload();
            }
            PublicValues.ExitAppli(FiExitCode.NORMAL_CLOSE);
        }
    }
}
