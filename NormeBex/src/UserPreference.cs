using System;
using System.Text;

namespace NormeBex
{
    /// <summary>
    /// The user's choices, saved in an XML file of the user's application data. A new preference
    /// gets a new pane guid, which the file then keeps from one session to the next.
    /// </summary>
    [Serializable]
    public class UserPreference
    {
        public Guid guidBrowser;
        public int DisplayModeBrowser;
        public System.Windows.Forms.View affichageListViewFamily;
        public double FontSize;
        public string FontFamily;
        public string LastSelectedBible;
        public string LastSelectedMagasin;
        public string LastSelectedChapitre;
        public double TailleGridArbors;

        public UserPreference()
        {
            guidBrowser = Guid.NewGuid();
            DisplayModeBrowser = 0;
            affichageListViewFamily = System.Windows.Forms.View.LargeIcon;
            FontSize = 12;
            FontFamily = "Segoe UI";
            LastSelectedBible = string.Empty;
            LastSelectedMagasin = string.Empty;
            LastSelectedChapitre = string.Empty;
            // The height of the chapter tree row in MainPage.xaml.
            TailleGridArbors = 200;
        }

        internal string Log()
        {
            var res = new StringBuilder();
            res.AppendLine("guidBrowser=" + guidBrowser);
            res.AppendLine("DisplayModeBrowser=" + DisplayModeBrowser);
            res.AppendLine("affichageListViewFamily=" + affichageListViewFamily);
            res.AppendLine("FontSize=" + FontSize);
            res.AppendLine("FontFamily=" + FontFamily);
            res.AppendLine("LastSelectedBible=" + LastSelectedBible);
            res.AppendLine("LastSelectedMagasin=" + LastSelectedMagasin);
            res.AppendLine("LastSelectedChapitre=" + LastSelectedChapitre);
            res.AppendLine("TailleGridArbors=" + TailleGridArbors);
            return res.ToString();
        }
    }
}
