using System.IO;
using System.Linq;
using System.Windows;

namespace NormeBex
{
    /// <summary>
    /// Lists the types of the type catalogue beside a family: each line after the header names one
    /// type in its first field.
    /// </summary>
    public partial class WindowChoiceType : Window
    {
        public string SelectedSymbole { get; private set; }
        public bool LoadAllFamily { get; private set; }

        public WindowChoiceType(string txtPath)
        {
            InitializeComponent();
            lbTypes.ItemsSource = File.ReadAllLines(txtPath).Skip(1)
                .Select(l => l.Split(',')[0].Trim()).Where(t => t.Length > 0).ToList();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            if (lbTypes.SelectedItem == null)
            {
                return;
            }
            SelectedSymbole = lbTypes.SelectedItem.ToString();
            LoadAllFamily = chkLoadAllFamily.IsChecked == true;
            DialogResult = true;
        }
    }
}
