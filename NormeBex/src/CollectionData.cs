using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace NormeBex
{
    /// <summary>
    /// The pairs that the display combo boxes of MainPage show, by their Value.
    /// </summary>
    public class CollectionData
    {
        public static Dictionary<View, string> ChoixListViewFamille()
        {
            return new Dictionary<View, string>
            {
                { View.LargeIcon, "Grandes icônes" },
                { View.SmallIcon, "Petites icônes" },
                { View.List, "Liste" },
                { View.Tile, "Mosaïque" },
            };
        }

        public static Dictionary<int, string> ChoixListEmplacementFamille()
        {
            return new Dictionary<int, string>
            {
                { 0, "Palette ancrée" },
                { 1, "Palette flottante" },
            };
        }

        public static Dictionary<System.Windows.Media.FontFamily, string> ChoixListFontFamily()
        {
            return System.Windows.Media.Fonts.SystemFontFamilies.ToDictionary(f => f, f => f.Source);
        }
    }
}
