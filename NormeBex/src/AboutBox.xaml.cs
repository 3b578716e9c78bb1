using System.Reflection;
using System.Windows;

namespace NormeBex
{
    public partial class AboutBox : Window
    {
        public AboutBox()
        {
            InitializeComponent();
            txtVersion.Text = "Version " + Assembly.GetExecutingAssembly().GetName().Version;
        }
    }
}
