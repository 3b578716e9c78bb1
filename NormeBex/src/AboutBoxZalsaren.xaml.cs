using System.Reflection;
using System.Windows;

namespace NormeBex
{
    public partial class AboutBoxZalsaren : Window
    {
        public AboutBoxZalsaren()
        {
            InitializeComponent();
            txtVersion.Text = "Version " + Assembly.GetExecutingAssembly().GetName().Version;
        }
    }
}
