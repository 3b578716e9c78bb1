using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace NormeBex
{
    /// <summary>
    /// Removes the chosen libraries from the libraries ini.
    /// </summary>
    public partial class DeleteBiblio : Window
    {
        public DeleteBiblio()
        {
            InitializeComponent();
        }

        public List<Bible> ListBible
        {
            get { return lbBible.ItemsSource as List<Bible>; }
            set { lbBible.ItemsSource = value; }
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            FiPublicMethode.RemoveFamilyFolderFromIni(lbBible.SelectedItems.Cast<Bible>().Select(b => b.Path).ToList());
            DialogResult = true;
        }
    }
}
