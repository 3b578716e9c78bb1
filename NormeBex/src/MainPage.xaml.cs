/*
 * Code-behind for a Revit dockable page that browses folders of .rfa families and lets the user
 * drag families into the Revit document. Choosing a library builds a DataManager and fills the
 * store combo. Choosing a store roots a folder tree at its path, and selecting a tree node lists
 * that folder's families; the search box matches typed text against the library's search index
 * instead. Two other modes reuse the same grid: user-named favourites tabs saved to a file, and a
 * tree of the families already loaded in the current document. Preferences are loaded at
 * construction, updated by the selection handlers and saved when the window closes.
 */
namespace NormeBex
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.IO;
    using System.Collections.Generic;
    using Autodesk.Revit.Attributes;
    using Autodesk.Revit.UI;
    using Autodesk.Revit.ApplicationServices;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.UI.Selection;
    using System.Windows.Media;
    using System.Windows.Input;
    using WelrarioRvt;
    using System.ComponentModel;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Reflection;
    using System.Diagnostics;
    using System.Windows.Forms;
    using System.Xml.Serialization;

    /// <summary>
    /// Interaction logic for MainPage.xaml
    /// </summary>
    /// 
    public partial class MainPage : Page, IDockablePaneProvider
    {
        /// <summary>
        /// Rebuilt from the chosen Bible each time the library combo changes. The store, search and
        /// documentation code all read it, so it stays null until a library has been selected.
        /// </summary>
        private DataManager m_DataManager;

        public UserPreference UserPreference
        {
            get { return m_UserPreference; }
        }
        public UserPreference UserPreferenceAvantChargementRevit
        {
            get { return m_UserPreferenceAvantChargementRevit; }
        }

        /// <summary>
        /// Live preferences. Every selection handler writes into this object, and
        /// windowPrincipale_Closing saves it.
        /// </summary>
        private UserPreference m_UserPreference;
        /// <summary>
        /// Loaded by a second call from the same file. SetPreferenceUser reads it to restore the
        /// saved choices, while the selection handlers that fire during start-up write only to
        /// m_UserPreference.
        /// </summary>
        private UserPreference m_UserPreferenceAvantChargementRevit;
        /// <summary>
        /// Libraries whose folders passed the readability check in ChargerBFF. It is the library
        /// combo's source, and the search handler checks it to make sure at least one library
        /// exists.
        /// </summary>
        private List<Bible> m_ListProjet = new List<Bible>();
        /// <summary>
        /// Resolved once in LoadData. Blue and red colour the search text for hits and misses; a
        /// key missing from resources leaves the field null.
        /// </summary>
        System.Windows.Media.Brush brushBlue;
        System.Windows.Media.Brush brushRed;
        System.Windows.Media.Brush brushGray;
        /// <summary>
        /// Favourites tabs in display order, with the "+" tab always last. Both AddTabItem
        /// overloads insert at Count - 1, and SaveFavoris and the removal handlers stop scanning
        /// when they reach the "+" header.
        /// </summary>
        private List<TabItem> _tabItems;
        /// <summary>
        /// The "+" tab. Selecting or clicking it creates a new favourites tab in its place.
        /// </summary>
        private TabItem _tabAdd;
        // Numbers the favourites tabs' Names, which stay unique after a tab is deleted.
        private int _tabNumber;
        /// <summary>
        /// Favourites model. It is read from disk in initialiseTabFavoris and rebuilt from the
        /// tabs' current content by SaveFavoris.
        /// </summary>
        FiFavoris oFiFavoris;
        /// <summary>
        /// Shared by every favourites list view, so the icons for all tabs live in one 100 x 100
        /// pixel, 32-bit list.
        /// </summary>
        System.Windows.Forms.ImageList imagelistFavorisLarge;
        private bool _shown;

        /// <summary>
        /// Start-up order matters. Preferences must exist before ChargerBFF, because binding the
        /// library combo selects its first entry and the selection handlers write into
        /// m_UserPreference. SetPreferenceUser then reselects the saved library and store from the
        /// second preference object, overriding that default. The favourites tabs and the first
        /// chapter selection come last.
        /// </summary>
        public MainPage()
        {
            this.InitializeComponent();

            // In the lite build the title gets a suffix. RemplireListeFamilles also refuses
            // encrypted families in that build.
            if (FiPublicMethode.isLiteVersion)
            {
                this.Title = Title + " LITE";
            }

            // When FiPublicMethode.IsZalsarenRmep is set, the options tab and the
            // inserted-families toggle with its label are hidden.
            if (FiPublicMethode.IsZalsarenRmep)
            {
                ribbonTabOptions.Visibility = Visibility.Hidden;
                lbModeFamilleInsere.Visibility = Visibility.Hidden;
                btModeFamilleInsere.Visibility = Visibility.Hidden;
            }

            loadPreferenceuser();

            this.LoadData();
            this.ChargerBFF();
            this.SetPreferenceUser();

            initialiseTabFavoris();
            SelectionnerLastOrDefaultCHapitre();
        }

        /// <summary>
        /// Revit calls this through IDockablePaneProvider when the pane is registered. The page
        /// itself becomes the pane's content.
        /// </summary>
        public void SetupDockablePane(DockablePaneProviderData data)
        {
            // Specify the pane's content
            data.FrameworkElement = this;

            // Specify the pane's default (or initial) configuration
            data.InitialState = new DockablePaneState();

            // By default, the pane is tabbed behind the properties palette
            data.InitialState.DockPosition = DockPosition.Tabbed;
            data.InitialState.TabBehind = DockablePanes.BuiltInDockablePanes.PropertiesPalette;
        }

        private void btTest_Click(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// One-shot Idling handler. On the first idle after subscription it posts Revit's built-in
        /// Save command when Revit allows it, then unsubscribes itself so Save is not posted again
        /// on later idles. PostCommand only queues the command; Revit runs it after control returns
        /// from the API context.
        /// </summary>
        void UIAppEvent_Idling_Handler(object sender, Autodesk.Revit.UI.Events.IdlingEventArgs e)
        {
            var uiapp = sender as UIApplication;

            if (uiapp.CanPostCommand(RevitCommandId.LookupPostableCommandId(PostableCommand.Save)))
            {
                uiapp.PostCommand(RevitCommandId.LookupPostableCommandId(PostableCommand.Save));
            }

            uiapp.Idling -= UIAppEvent_Idling_Handler;
        }

        /// <summary>
        /// WinForms MouseMove on the library list. Holding the left button starts a Revit
        /// drag-and-drop; holding the right button opens the documentation window for the focused
        /// family.
        /// </summary>
        private void lisViewFamilles_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (System.Windows.Forms.Control.MouseButtons == MouseButtons.Left)
            {
                if (lisViewFamilles.SelectedItems.Count > 0)
                {
                    FamilyItem myListViewItem = lisViewFamilles.FocusedItem as FamilyItem;

                    if (myListViewItem != null)
                    {
                        // The DataObject carries nothing. What happens on drop is decided by the
                        // FiLoadFamilyFromDrag handler given to UIApplication.DoDragDrop, which
                        // holds the family item.
                        System.Windows.Forms.DataObject data = new System.Windows.Forms.DataObject();
                        FiLoadFamilyFromDrag oFiLoadFamilyFromDrag = new FiLoadFamilyFromDrag(myListViewItem);
                        Autodesk.Revit.UI.UIApplication.DoDragDrop(data, oFiLoadFamilyFromDrag);
                    }

                }
            }
            else if (System.Windows.Forms.Control.MouseButtons == MouseButtons.Right)
            {
                if (lisViewFamilles.SelectedItems.Count > 0)
                {
                    FamilyItem selectedFamily = lisViewFamilles.FocusedItem as FamilyItem;
                    if (selectedFamily != null)
                    {
                        // ShowDialog is modal, so further MouseMove events wait until the window
                        // closes. A true result means the documentation changed: the search index
                        // is rebuilt with UpdateDbRecherche(true) and the last chapter is listed
                        // again so the change shows.
                        WindowFamilyDoc oWindowFamilyDoc = new WindowFamilyDoc(selectedFamily, m_DataManager);
                        bool? result = oWindowFamilyDoc.ShowDialog();
                        if (result == true)
                        {
                            m_DataManager.Bible.UpdateDbRecherche(true);
                            AfficherRepertoireDansListViewFamille(m_UserPreference.LastSelectedChapitre);
                        }
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Same drag start as the library list, for families already in the document. This list has
        /// no right-button action.
        /// </summary>
        private void lisViewFamillesInsere_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (System.Windows.Forms.Control.MouseButtons == MouseButtons.Left)
            {
                if (lisViewFamillesInsere.SelectedItems.Count > 0)
                {
                    FamilyItemInsere myListViewItem = lisViewFamillesInsere.FocusedItem as FamilyItemInsere;

                    if (myListViewItem != null)
                    {
                        System.Windows.Forms.DataObject data = new System.Windows.Forms.DataObject();
                        FiLoadFamilyFromDrag oFiLoadFamilyFromDrag = new FiLoadFamilyFromDrag(myListViewItem);
                        Autodesk.Revit.UI.UIApplication.DoDragDrop(data, oFiLoadFamilyFromDrag);
                    }

                }
            }
        }

        /// <summary>
        /// Lets outside code leave inserted-families mode. When the toggle is already off nothing
        /// changes, so callers need not check first.
        /// </summary>
        internal void DesactiverModeFamilleInsererDepuisExterieur()
        {
            if (btModeFamilleInsere.IsChecked == true)
            {
                btModeFamilleInsere.IsChecked = false;
                AfficherTabFamilleInserer(false);
            }
        }
        /// <summary>
        /// Counterpart for favourites mode. Each mode button calls the other mode's exit method
        /// first, since both modes hide the same rows and hosts.
        /// </summary>
        internal void DesactiverModeFavorisInsererDepuisExterieur()
        {
            if (btModeAffichage.IsChecked == true)
            {
                btModeAffichage.IsChecked = false;
                AfficherTabDinamic(false);
            }
        }

        /// <summary>
        /// Shared by every favourites list view created in AddTabItem, so it takes the list from
        /// sender rather than from a field.
        /// </summary>
        private void lisViewFamillesFavoris_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (System.Windows.Forms.Control.MouseButtons == MouseButtons.Left)
            {
                System.Windows.Forms.ListView listView = (sender as System.Windows.Forms.ListView);
                if (listView.SelectedItems.Count > 0)
                {
                    FamilyItem myListViewItem = listView.FocusedItem as FamilyItem;

                    if (myListViewItem != null)
                    {
                        System.Windows.Forms.DataObject data = new System.Windows.Forms.DataObject();
                        FiLoadFamilyFromDrag oFiLoadFamilyFromDrag = new FiLoadFamilyFromDrag(myListViewItem);
                        Autodesk.Revit.UI.UIApplication.DoDragDrop(data, oFiLoadFamilyFromDrag);
                    }

                }
            }
        }

        private void XXXloadPreferenceuser()
        {
            m_UserPreference = FiPublicMethode.LoadUserPreference(FiPublicMethode.sPathUserPreference);
            Log.Message("FiPublicMethode.sPathUserPreference=" + FiPublicMethode.sPathUserPreference, 0);

            if (m_UserPreference == null)
            {
                m_UserPreference = new UserPreference();
            }
            Log.Message(m_UserPreference.Log(), 0);
            foreach (KeyValuePair<System.Windows.Forms.View, string> kvp in CollectionData.ChoixListViewFamille())
            {
                if (kvp.Key == m_UserPreference.affichageListViewFamily)
                {
                    cbAffichageFamille.SelectedItem = kvp;
                    break;
                }
            }

            foreach (KeyValuePair<int, string> kvp in CollectionData.ChoixListEmplacementFamille())
            {
                if (kvp.Key == m_UserPreference.DisplayModeBrowser)
                {
                    cbAffichagePalette.SelectedItem = kvp;
                    break;
                }
            }

            cbFontSize.SelectedItem = m_UserPreference.FontSize;
            cbFonts.SelectedItem = m_UserPreference.FontFamily;

            foreach (KeyValuePair<System.Windows.Media.FontFamily, string> kvp in CollectionData.ChoixListFontFamily())
            {
                if (kvp.Value == m_UserPreference.FontFamily)
                {
                    cbFonts.SelectedItem = kvp;
                    break;
                }
            }

            Log.Message("dernier bibliotheque", 0);

            if (!string.IsNullOrEmpty(m_UserPreference.LastSelectedBible))
            {
                Log.Message("m_UserPreference.LastSelectedBible=" + m_UserPreference.LastSelectedBible, 0);
                for (int i = 0; i < cbBibliotheque.Items.Count; i++)
                {

                    Bible myBible = cbBibliotheque.Items[i] as Bible;

                    Log.Message("myBible.Name=" + myBible.Name, 0);
                    if (myBible.Name == m_UserPreference.LastSelectedBible)
                    {
                        System.Windows.Forms.MessageBox.Show("yes egale");
                        cbBibliotheque.SelectedItem = myBible;
                        return;
                    }
                }

            }
        }

        /// <summary>
        /// Loads preferences twice from the same file, falling back to defaults when nothing comes
        /// back. The first object is kept current and saved. The second is only read, by
        /// SetPreferenceUser.
        /// </summary>
        private void loadPreferenceuser()
        {
            m_UserPreference = FiPublicMethode.LoadUserPreference(FiPublicMethode.sPathUserPreference);

            if (m_UserPreference == null)
            {
                m_UserPreference = new UserPreference();
            }

            m_UserPreferenceAvantChargementRevit = FiPublicMethode.LoadUserPreference(FiPublicMethode.sPathUserPreference);
            Log.Message("FiPublicMethode.m_UserPreferenceAvantChargementRevit=" + FiPublicMethode.sPathUserPreference, 0);

            if (m_UserPreferenceAvantChargementRevit == null)
            {
                m_UserPreferenceAvantChargementRevit = new UserPreference();
            }

            Log.Message(m_UserPreferenceAvantChargementRevit.Log(), 0);
        }
        /// <summary>
        /// Pushes the saved choices into the combos. Each assignment raises that combo's
        /// SelectionChanged, which copies the value back into m_UserPreference and applies it, so
        /// both preference objects agree afterwards.
        /// </summary>
        private void SetPreferenceUser()
        {
            // The combo items are key/name pairs, so the saved key is compared with each pair and
            // the pair itself is selected. If nothing matches, the combo keeps its current
            // selection.
            foreach (KeyValuePair<System.Windows.Forms.View, string> kvp in CollectionData.ChoixListViewFamille())
            {
                if (kvp.Key == m_UserPreferenceAvantChargementRevit.affichageListViewFamily)
                {
                    cbAffichageFamille.SelectedItem = kvp;
                    break;
                }
            }

            foreach (KeyValuePair<int, string> kvp in CollectionData.ChoixListEmplacementFamille())
            {
                if (kvp.Key == m_UserPreferenceAvantChargementRevit.DisplayModeBrowser)
                {
                    cbAffichagePalette.SelectedItem = kvp;
                    break;
                }
            }

            // Font sizes are plain doubles, so they can be assigned directly.
            // cbFontSize_SelectionChanged then also sets the page's FontSize.
            cbFontSize.SelectedItem = m_UserPreferenceAvantChargementRevit.FontSize;
            cbFonts.SelectedItem = m_UserPreferenceAvantChargementRevit.FontFamily;

            // The font combo holds FontFamily/name pairs, so this loop picks the pair whose name
            // equals the saved string.
            foreach (KeyValuePair<System.Windows.Media.FontFamily, string> kvp in CollectionData.ChoixListFontFamily())
            {
                if (kvp.Value == m_UserPreferenceAvantChargementRevit.FontFamily)
                {
                    cbFonts.SelectedItem = kvp;
                    break;
                }
            }

            Log.Message("dernier bibliotheque", 0);

            // The library must be restored before the store. Selecting a library builds a new
            // DataManager and rebinds cbMagasin, which would replace any store chosen earlier.
            // Libraries are matched by Name, and the first match wins.
            if (!string.IsNullOrEmpty(m_UserPreferenceAvantChargementRevit.LastSelectedBible))
            {
                Log.Message("m_UserPreference.LastSelectedBible=" + m_UserPreferenceAvantChargementRevit.LastSelectedBible, 0);
                Log.Message("cbBibliotheque.Items.Count=" + cbBibliotheque.Items.Count, 0);

                for (int i = 0; i < cbBibliotheque.Items.Count; i++)
                {

                    Bible myBible = cbBibliotheque.Items[i] as Bible;

                    Log.Message("myBible.Name=" + myBible.Name, 0);
                    if (myBible.Name == m_UserPreferenceAvantChargementRevit.LastSelectedBible)
                    {
                        Log.Message("yers", 0);
                        cbBibliotheque.SelectedItem = myBible;
                        break;
                    }
                    Log.Message("no", 0);
                }

            }

            // The store is matched again here because UpdateMagasins compared against
            // m_UserPreference. By now its LastSelectedMagasin may hold the store picked for the
            // first library during ChargerBFF.
            if (!string.IsNullOrEmpty(m_UserPreferenceAvantChargementRevit.LastSelectedMagasin))
            {
                for (int i = 0; i < cbMagasin.Items.Count; i++)
                {
                    Magasin oMagasin = cbMagasin.Items[i] as Magasin;
                    if (oMagasin.Nom == m_UserPreferenceAvantChargementRevit.LastSelectedMagasin)
                    {
                        cbMagasin.SelectedItem = oMagasin;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Applies the chosen WinForms View to both the library list and the inserted-families
        /// list. Does nothing before preferences exist.
        /// </summary>
        private void UpdateAffichage()
        {
            if (m_UserPreference != null)
            {
                lisViewFamilles.View = m_UserPreference.affichageListViewFamily;
                lisViewFamillesInsere.View = m_UserPreference.affichageListViewFamily;
            }
        }

        /// <summary>
        /// TryFindResource searches the page's resources and returns null instead of throwing when
        /// a key is missing.
        /// </summary>
        private void LoadData()
        {
            brushBlue = TryFindResource("BrushBlue") as System.Windows.Media.Brush;
            brushRed = TryFindResource("BrushRed") as System.Windows.Media.Brush;
            brushGray = TryFindResource("BriushGray") as System.Windows.Media.Brush;

        }

        /// <summary>
        /// Rebuilds the library list from the configured paths, skipping any path for which
        /// CanReadAllfolders returns false, then rebinds the combo. It is also called after a
        /// library is added or removed, which resets the selection to the first library.
        /// </summary>
        public void ChargerBFF()
        {
            List<string> listpathBible = new List<string>();
            listpathBible.AddRange(FiPublicMethode.GetlistBibliotheque(false));

            m_ListProjet.Clear();

            foreach (string item in listpathBible)
            {
                if (FiPublicMethode.CanReadAllfolders(item, true))
                {
                    Bible bible = new Bible(item);
                    m_ListProjet.Add(bible);
                }
            }

            UpdateBible();
        }



        /// <summary>
        /// Setting ItemsSource to null before assigning the same list again forces the combo to
        /// re-read it. A plain List raises no change notifications, and assigning the same
        /// reference again would not refresh the combo.
        /// </summary>
        private void UpdateBible()
        {
            cbBibliotheque.ItemsSource = null;
            cbBibliotheque.ItemsSource = m_ListProjet;
            // Definition d'affichage ItemSource
            cbBibliotheque.DisplayMemberPath = "Name";

            // Selecting index 0 raises cbBibliotheque_SelectionChanged, which builds the
            // DataManager and the store list. With no libraries nothing is selected and no
            // DataManager is built.
            if (cbBibliotheque.Items.Count > 0)
            {
                cbBibliotheque.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Rebinds the store combo from the current DataManager. It selects the store named in
        /// m_UserPreference.LastSelectedMagasin, or the first store when no name is saved or none
        /// matches. The new selection raises cbMagasin_SelectionChanged, which builds the chapter
        /// tree.
        /// </summary>
        private void UpdateMagasins()
        {
            cbMagasin.ItemsSource = null;
            cbMagasin.ItemsSource = m_DataManager.Magasins;
            cbMagasin.DisplayMemberPath = "Nom";

            if (cbMagasin.Items.Count > 0)
            {
                if (m_UserPreference != null)
                {
                    if (!string.IsNullOrEmpty(m_UserPreference.LastSelectedMagasin))
                    {
                        for (int i = 0; i < cbMagasin.Items.Count; i++)
                        {
                            Magasin oMagasin = cbMagasin.Items[i] as Magasin;
                            if (oMagasin.Nom == m_UserPreference.LastSelectedMagasin)
                            {
                                cbMagasin.SelectedItem = oMagasin;
                                return;
                            }
                        }
                    }
                }
                cbMagasin.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Library chosen: records its name and shows it in the search box label. It calls
        /// UpdateDbRecherche(false), where documentation edits pass true, then replaces the
        /// DataManager and reloads the stores. A null selection, as when the list is emptied,
        /// clears the store combo.
        /// </summary>
        private void cbBibliotheque_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Bible myBible = cbBibliotheque.SelectedItem as Bible;
            if (myBible != null)
            {
                if (m_UserPreference != null)
                {
                    m_UserPreference.LastSelectedBible = myBible.Name;
                }
                txtRecherche.LabelText = NormeBex.Resources.DicoLanguage.ms40 + string.Format(" [{0}]", myBible.Name);
                myBible.UpdateDbRecherche(false);
                m_DataManager = new DataManager(myBible);
                UpdateMagasins();
            }
            else
            {
                this.cbMagasin.ItemsSource = null;
            }
        }

        /// <summary>
        /// Store chosen: roots the chapter tree at the store's folder. The top node is added with
        /// the raw path as its text, explored and expanded while that text still equals the path,
        /// and only then renamed to the bracketed store name. FiPublicMethode keeps both strings so
        /// later code can turn a node's FullPath back into a disk path.
        /// </summary>
        private void cbMagasin_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Magasin myMagasin = cbMagasin.SelectedItem as Magasin;
            if (myMagasin == null)
            {
                listViewChapitres.Nodes.Clear();
                return;
            }

            m_DataManager.SetCurrentMagasin(myMagasin);

            if (m_UserPreference != null)
            {
                m_UserPreference.LastSelectedMagasin = myMagasin.Nom;
            }

            listViewChapitres.Nodes.Clear();

            try
            {
                // Example: SPath "D:\Lib\Doors" and Nom "Doors" give a top node shown as
                // "[Doors]". Its child "Steel" has FullPath "[Doors]\Steel", which the Replace in
                // listViewChapitres_AfterSelect turns back into "D:\Lib\Doors\Steel".
                listViewChapitres.Nodes.Add(myMagasin.SPath);

                if (listViewChapitres.TopNode == null)
                {
                    listViewChapitres.TopNode = listViewChapitres.Nodes[0];
                }

                if (listViewChapitres.TopNode != null)
                {
                    FiPublicMethode.savedTagNoeud = listViewChapitres.TopNode.Text;
                    ExplorTreeView(listViewChapitres.TopNode);
                    // Expanding raises ChapitresTreeView_AfterExpand, which loads the next two
                    // levels below the top node's children.
                    listViewChapitres.TopNode.Expand();
                    FiPublicMethode.NameTopNode = "[" + myMagasin.Nom + "]";
                    listViewChapitres.TopNode.Text = FiPublicMethode.NameTopNode;
                    listViewChapitres.Sort();
                }

                // Selecting a chapter raises AfterSelect, which fills the family list.
                SelectionnerLastOrDefaultCHapitre();
            }
            catch (Exception myException)
            {
                Log.Message(myException, 0);
            }
        }

        /// <summary>
        /// Builds the inserted-families tree from the current document. A bracketed root holds one
        /// node per category, and annotation categories are grouped under a child node named after
        /// CategoryType.Annotation. Each category's type is read from the first family in its list.
        /// </summary>
        private void RemplireTreeViewFamilleDejaInserer()
        {
            listViewChapitresInsere.Nodes.Clear();

            Dictionary<string, List<Family>> myDico = RvtFunctions.GetAllInsertedfamily(FiPublicMethode.DocumentActuel);

            try
            {
                string sNode = "[" + NormeBex.Resources.DicoLanguage.frm45 + "]";
                System.Windows.Forms.TreeNode myNodeFamillegenerique = listViewChapitresInsere.Nodes.Add(sNode);
                System.Windows.Forms.TreeNode myNodeAnnotation = myNodeFamillegenerique.Nodes.Add(CategoryType.Annotation.ToString());
                foreach (KeyValuePair<string, List<Autodesk.Revit.DB.Family>> kvp in myDico)
                {
                    string sCategory = kvp.Key;
                    if (kvp.Value.First().FamilyCategory.CategoryType == CategoryType.Annotation)
                    {
                        myNodeAnnotation.Nodes.Add(sCategory);
                    }
                    else
                    {
                        myNodeFamillegenerique.Nodes.Add(sCategory);
                    }
                }
                myNodeFamillegenerique.Expand();
            }
            catch (Exception ex)
            {
                Log.Message(ex, 0);
            }
        }
        /// <summary>
        /// Loads one level of subfolders under a node, replacing any children it had. It greys the
        /// node when its folder holds neither subfolders nor .rfa files. The disk path is the
        /// node's FullPath with the bracketed top-node name swapped back to the stored root path.
        /// If that fails, the path stays empty and the node gets no children.
        /// </summary>
        private void ExplorTreeView(System.Windows.Forms.TreeNode node)
        {
            if (node == null)
            {
                return;
            }
            try
            {

                node.Nodes.Clear();

                string path = "";
                try
                {
                    path = node.FullPath.Replace(FiPublicMethode.NameTopNode, FiPublicMethode.savedTagNoeud);
                    DirectoryInfo myDirectoryInfo = new DirectoryInfo(path);
                    if (myDirectoryInfo.Exists)
                    {
                        try
                        {
                            if (myDirectoryInfo.GetDirectories().Count() <= 0 
                                && myDirectoryInfo.GetFiles("*.rfa").Count() <= 0)
                            {
                                node.ForeColor = System.Drawing.Color.DarkGray;
                            }
                        }
                        catch (Exception myException)
                        {
                            Log.Message(myException, 0);
                        }
                    }
                }
                catch (Exception myException)
                {
                    Log.Message(myException, 1);
                }
                if (!Directory.Exists(path))
                {
                    return;
                }

                string[] dirs = Directory.GetDirectories(path);

                foreach (string dir in dirs)
                {
                    // Child nodes are named after the folder alone, so their FullPath reproduces
                    // the folder layout below the root.
                    node.Nodes.Add(System.IO.Path.GetFileName(dir));
                }
            }
            catch (Exception myException)
            {
                Log.Message(myException, 1);
            }
        }

        /// <summary>
        /// On expand, each child and grandchild is explored. Nodes one level below the visible ones
        /// therefore already have children and show expand glyphs. Every expand reads the disk
        /// again and replaces those nodes' children.
        /// </summary>
        private void ChapitresTreeView_AfterExpand(object sender, System.Windows.Forms.TreeViewEventArgs e)
        {
            if (e == null || e.Node == null)
            {
                return;
            }
            foreach (System.Windows.Forms.TreeNode myNode in e.Node.Nodes)
            {
                ExplorTreeView(myNode);
                foreach (System.Windows.Forms.TreeNode myNode2 in myNode.Nodes)
                {
                    ExplorTreeView(myNode2);
                }
            }
        }
        /// <summary>
        /// Maps the selected node back to its folder, stores it as LastSelectedChapitre and lists
        /// its families. That stored path is used to list the chapter again after a documentation
        /// edit or when the search is cleared.
        /// </summary>
        private void listViewChapitres_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
        {

            if (e.Node != null)
            {
                string sSlectedChapitrePath = e.Node.FullPath;
                sSlectedChapitrePath = sSlectedChapitrePath.Replace(FiPublicMethode.NameTopNode, FiPublicMethode.savedTagNoeud);


                if (m_UserPreference != null)
                {
                    m_UserPreference.LastSelectedChapitre = sSlectedChapitrePath;
                }

                AfficherRepertoireDansListViewFamille(sSlectedChapitrePath);
            }
        }

        /// <summary>
        /// Category nodes are looked up by their text in a dictionary collected afresh, so the list
        /// reflects the document as it is now. On a miss, such as the root or the annotation group
        /// node, TryGetValue sets the list to null and UpdateTabFamilleInsere just clears the view.
        /// </summary>
        private void listViewChapitresInsere_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
        {
            if (e.Node != null)
            {
                string sSlectedChapitre = e.Node.Text;
                Dictionary<string, List<Family>> myDico = RvtFunctions.GetAllInsertedfamily(FiPublicMethode.DocumentActuel);
                List<Family> listFamille = new List<Family>();
                myDico.TryGetValue(sSlectedChapitre, out listFamille);
                UpdateTabFamilleInsere(listFamille);
            }
        }

        /// <summary>
        /// Clicking the tree clears any search text, so the list goes back to showing folder
        /// contents.
        /// </summary>
        private void listViewChapitres_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (!string.IsNullOrEmpty(txtRecherche.Text))
            {
                txtRecherche.Text = string.Empty;
            }
        }
        /// <summary>
        /// Lists every family in a folder. It clears the search box first, and returns without
        /// touching the list when the path is empty or the folder no longer exists. If reading the
        /// folder fails, the empty array is kept and the list ends up empty.
        /// </summary>
        private void AfficherRepertoireDansListViewFamille(string sSlectedChapitrePath)
        {
            if (!string.IsNullOrEmpty(txtRecherche.Text))
            {
                txtRecherche.Text = string.Empty;
            }

            if (string.IsNullOrEmpty(sSlectedChapitrePath))
            {
                return;
            }
            if (!Directory.Exists(sSlectedChapitrePath))
            {
                return;
            }

            DirectoryInfo oDirectoryInfo = new DirectoryInfo(sSlectedChapitrePath);
            FileInfo[] listAllFiles = new FileInfo[0];
            try
            {
                listAllFiles = oDirectoryInfo.GetFiles();
            }
            catch (Exception exeption)
            {
                Log.Message(exeption, 1);
            }

            RemplireListeFamilles(listAllFiles);
        }

        /// <summary>
        /// Refills the library list and both its image lists from the given files, keeping only
        /// those FamilyItem.isValideFamille accepts. Each image is stored under the item's
        /// DisplayName. When waitBeforeAfichage is true, BeginUpdate and EndUpdate suspend
        /// repainting while items are added.
        /// </summary>
        private void RemplireListeFamilles(FileInfo[] listAllFiles, bool waitBeforeAfichage = true)
        {
            imageListLargeFamille.Images.Clear();
            imageListSmallFamille.Images.Clear();

            if (waitBeforeAfichage)
            {
                lisViewFamilles.BeginUpdate();
            }
            lisViewFamilles.Items.Clear();

            foreach (FileInfo oFileInfo in listAllFiles)
            {
                if (FamilyItem.isValideFamille(oFileInfo))
                {
                    // In the lite build, the first encrypted family stops the fill with a warning.
                    // Only the families before it in file order stay listed.
                    if (FiPublicMethode.isLiteVersion)
                    {
                        if (FiPublicMethode.IsEncrepted(oFileInfo.FullName))
                        {
                            FiPublicMethode.AfficherAvertissement("Option indisponible dans la version Lite.");
                            lisViewFamilles.EndUpdate();
                            return;

                        }
                    }
                    FamilyItem myListViewItem = new FamilyItem(oFileInfo);
                    imageListLargeFamille.Images.Add(myListViewItem.DisplayName, myListViewItem.Image);
                    imageListSmallFamille.Images.Add(myListViewItem.DisplayName, myListViewItem.Image);
                    lisViewFamilles.Items.Add(myListViewItem);
                }
            }

            if (waitBeforeAfichage)
            {
                lisViewFamilles.EndUpdate();
            }
        }

        /// <summary>
        /// Saves m_UserPreference, the object the selection handlers keep current, to the
        /// preferences file.
        /// </summary>
        private void windowPrincipale_Closing(object sender, CancelEventArgs e)
        {
            FiPublicMethode.SaveUserPreference(m_UserPreference, FiPublicMethode.sPathUserPreference);
        }

        /// <summary>
        /// Each settings combo handler copies its choice into m_UserPreference. This one also
        /// applies the view to both family lists again.
        /// </summary>
        private void cbAffichageFamille_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            KeyValuePair<System.Windows.Forms.View, string> kvp = (KeyValuePair<System.Windows.Forms.View, string>)cbAffichageFamille.SelectedItem;
            m_UserPreference.affichageListViewFamily = kvp.Key;
            UpdateAffichage();
        }

        private void cbAffichagePalette_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            KeyValuePair<int, string> kvp = (KeyValuePair<int, string>)cbAffichagePalette.SelectedItem;
            m_UserPreference.DisplayModeBrowser = kvp.Key;
        }

        /// <summary>
        /// The size goes straight onto the page, and WPF passes it down to child elements that
        /// inherit FontSize.
        /// </summary>
        private void cbFontSize_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            double fontSize = (double)cbFontSize.SelectedItem;
            m_UserPreference.FontSize = fontSize;
            this.pagePrincipale.FontSize = fontSize;
        }

        /// <summary>
        /// Only records the font name in the preferences.
        /// </summary>
        private void cbFonts_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            KeyValuePair<System.Windows.Media.FontFamily, string> kvp = (KeyValuePair<System.Windows.Media.FontFamily, string>)cbFonts.SelectedItem;
            m_UserPreference.FontFamily = kvp.Value;
        }

        /// <summary>
        /// Search. With three or more characters, the text is matched as a case-insensitive regular
        /// expression against each entry of the search index, whose keys are file paths, and the
        /// matching paths are listed. Example: "ste" lists every family whose indexed text contains
        /// "ste", "Steel" included. One or two characters clear the list and show nothing. No hit
        /// leaves the list empty and turns the text red. Empty text lists the last chapter again.
        /// </summary>
        private void txtRecherche_OneKeyPressed(object sender, RoutedEventArgs e)
        {
            // Without any library there is no DataManager to search.
            if (m_ListProjet.Count <= 0)
            {
                return;
            }
            try
            {
                //nouvelle recherche beta
                string sSearch = txtRecherche.Text;

                if (!string.IsNullOrEmpty(sSearch))
                {

                    lisViewFamilles.Items.Clear();
                    if (sSearch.Length > 2)
                    {
                        List<FileInfo> oListeFileInfo = new List<FileInfo>();

                        foreach (KeyValuePair<string, string> kvp in m_DataManager.Bible.BdRecherche)
                        {
                            // Because the text is a pattern, "a.c" also matches "abc". Text that
                            // is not a valid pattern throws, and the catch below logs it.
                            if (System.Text.RegularExpressions.Regex.IsMatch(kvp.Value, sSearch, System.Text.RegularExpressions.RegexOptions.IgnoreCase))
                            {
                                oListeFileInfo.Add(new FileInfo(kvp.Key));
                            }
                        }
                        if (oListeFileInfo.Count > 0)
                        {
                            txtRecherche.SetValue(System.Windows.Controls.Control.ForegroundProperty, brushBlue);
                            RemplireListeFamilles(oListeFileInfo.ToArray());
                        }
                        else
                        {
                            txtRecherche.SetValue(System.Windows.Controls.Control.ForegroundProperty, brushRed);
                        }
                    }

                }
                else
                {
                    txtRecherche.SetValue(System.Windows.Controls.Control.ForegroundProperty, brushBlue);
                    AfficherRepertoireDansListViewFamille(m_UserPreference.LastSelectedChapitre);
                }

            }

            catch (Exception myException)
            {
                Log.Message(myException, 1);
            }
        }

        #region TabDynamic

        /// <summary>
        /// Fills the add-to-favourites combo with every tab header except "+". Headers need not be
        /// unique; ButtonAddFavoris_Click takes the first tab whose header matches, so two tabs
        /// with the same name resolve to the earlier one.
        /// </summary>
        public void initialiseCbAddFavoris()
        {
            cbAddFavoris.ItemsSource = null;

            List<string> tabNames = new List<string>();
            try
            {
                foreach (TabItem item in _tabItems)
                {
                    if (!item.Header.Equals("+"))
                    {
                        tabNames.Add(item.Header.ToString());
                    }
                }
            }
            catch (Exception Exe)
            {
                System.Windows.Forms.MessageBox.Show(Exe.ToString());
            }

            cbAddFavoris.ItemsSource = tabNames;
        }


        /// <summary>
        /// Builds the favourites tabs from the saved file. The "+" tab comes first, then one empty
        /// tab when nothing is saved, then one tab per saved entry. Each tab is inserted before "+"
        /// and selected in turn, so the last restored tab ends up selected. Errors are logged and
        /// the tabs built so far are kept.
        /// </summary>
        public void initialiseTabFavoris()
        {
            try
            {
                imagelistFavorisLarge = new System.Windows.Forms.ImageList();
                imagelistFavorisLarge.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
                imagelistFavorisLarge.ImageSize = new System.Drawing.Size(100, 100);

                //lecture des favoris sauver dans le dossier utilistaur
                oFiFavoris = this.LoadFavoris();

                if (oFiFavoris == null)
                {
                    //si il n'existe pas on crée l'objet vide
                    oFiFavoris = new FiFavoris();
                }

                //ajout des favoris
                _tabItems = new List<TabItem>();
                _tabAdd = new TabItem();
                _tabAdd.Header = "+";
                _tabItems.Add(_tabAdd);

                if (oFiFavoris.listFiTabItem.Count <= 0)
                {
                    AddTabItem();
                }


                tabDynamic.DataContext = _tabItems;
                tabDynamic.SelectedIndex = 0;

                foreach (FiTabItem item in oFiFavoris.listFiTabItem)
                {
                    // The TabControl is bound to a plain List that raises no change notifications.
                    // The binding is cleared and set again around every change so the new tab
                    // appears.
                    tabDynamic.DataContext = null;

                    TabItem myTabItem = this.AddTabItem(item);
                    tabDynamic.DataContext = _tabItems;
                    tabDynamic.SelectedItem = myTabItem;
                }

            }
            catch (Exception myExepcion)
            {
                Log.Message(myExepcion, 1);
            }

        }

        /// <summary>
        /// Ajout d'un nouvel onglet de favoris vide
        /// </summary>
        /// <returns></returns>
        /// 
        private TabItem AddTabItem()
        {
            // The header number is the list count before insertion, "+" included. Example: "+"
            // plus two tabs gives count 3, so the new tab's header ends in " 3" and it is inserted
            // at index 2, just before "+". Names use _tabNumber instead, so they stay unique even
            // when headers repeat after deletions.
            int count = _tabItems.Count;

            TabItem tab = new TabItem
            {
                Header = NormeBex.Resources.DicoLanguage.frm44 + " " + count,
                Name = NormeBex.Resources.DicoLanguage.frm44 + (++_tabNumber),
                HeaderTemplate = tabDynamic.FindResource("TabHeader") as DataTemplate
            };

            // Double-clicking a tab opens its name and colour dialog.
            tab.MouseDoubleClick += new MouseButtonEventHandler(tab_MouseDoubleClick);

            // Each tab hosts its own WinForms ListView in a WindowsFormsHost. The tab's colour is
            // kept as the list's BackColor, which tab_MouseDoubleClick and SaveFavoris read back.
            System.Windows.Forms.Integration.WindowsFormsHost MyhostNew = new System.Windows.Forms.Integration.WindowsFormsHost();
            System.Windows.Forms.ListView myListViewFamily = new System.Windows.Forms.ListView();
            myListViewFamily.BackColor = System.Drawing.Color.White;
            myListViewFamily.BorderStyle = System.Windows.Forms.BorderStyle.None;
            myListViewFamily.FullRowSelect = true;
            myListViewFamily.MultiSelect = false;
            myListViewFamily.View = System.Windows.Forms.View.LargeIcon;
            myListViewFamily.LargeImageList = imagelistFavorisLarge;
            myListViewFamily.MouseMove += new System.Windows.Forms.MouseEventHandler(this.lisViewFamillesFavoris_MouseMove);
            // Placeholder menu. lisViewFamillesFavoris_MouseDown clears and rebuilds it on every
            // mouse press.
            System.Windows.Forms.MenuItem myMenu = new System.Windows.Forms.MenuItem(NormeBex.Resources.DicoLanguage.ms11);
            System.Windows.Forms.MenuItem[] myMenuItemTab = new System.Windows.Forms.MenuItem[] { myMenu };
            myListViewFamily.ContextMenu = new System.Windows.Forms.ContextMenu(myMenuItemTab);
            myListViewFamily.MouseDown += new System.Windows.Forms.MouseEventHandler(lisViewFamillesFavoris_MouseDown);

            MyhostNew.Child = myListViewFamily;
            tab.Background = FiPublicMethode.BrushFromColor(System.Drawing.Color.White);
            tab.Content = MyhostNew;

            _tabItems.Insert(count - 1, tab);

            initialiseCbAddFavoris();

            return tab;
        }

        /// <summary>
        /// Création des Onglets en fonction de la liste des favoris
        /// </summary>
        /// <param name="fiTabItem">onglet de favoris sauvegardé</param>
        /// 
        private TabItem AddTabItem(FiTabItem fiTabItem)
        {
            // Restores one saved tab: header and colour from the saved entry, a new unique Name,
            // and one item per saved path that still exists on disk. Paths whose files are gone
            // are skipped, so the next SaveFavoris drops them.
            int count = _tabItems.Count;

            TabItem tab = new TabItem
            {
                Header = fiTabItem.Name,
                Name = NormeBex.Resources.DicoLanguage.frm44 + (++_tabNumber),
                HeaderTemplate = tabDynamic.FindResource("TabHeader") as DataTemplate
            };
            tab.MouseDoubleClick += new MouseButtonEventHandler(tab_MouseDoubleClick);


            System.Windows.Forms.Integration.WindowsFormsHost MyhostNew = new System.Windows.Forms.Integration.WindowsFormsHost();
            System.Windows.Forms.ListView myListViewFamily = new System.Windows.Forms.ListView();
            myListViewFamily.BorderStyle = System.Windows.Forms.BorderStyle.None;
            myListViewFamily.FullRowSelect = true;
            myListViewFamily.MultiSelect = false;
            myListViewFamily.View = System.Windows.Forms.View.LargeIcon;
            myListViewFamily.LargeImageList = imagelistFavorisLarge;
            myListViewFamily.MouseMove += new System.Windows.Forms.MouseEventHandler(this.lisViewFamillesFavoris_MouseMove);
            System.Windows.Forms.MenuItem myMenu = new System.Windows.Forms.MenuItem(NormeBex.Resources.DicoLanguage.ms11);
            System.Windows.Forms.MenuItem[] myMenuItemTab = new System.Windows.Forms.MenuItem[] { myMenu };
            myListViewFamily.ContextMenu = new System.Windows.Forms.ContextMenu(myMenuItemTab);
            myListViewFamily.MouseDown += new System.Windows.Forms.MouseEventHandler(lisViewFamillesFavoris_MouseDown);
            myListViewFamily.BackColor = fiTabItem.Couleur;

            foreach (string item in fiTabItem.ListeFamilyItems)
            {
                if (System.IO.File.Exists(item))
                {
                    FamilyItem myFamilyItem = new FamilyItem(new System.IO.FileInfo(item));
                    imagelistFavorisLarge.Images.Add(myFamilyItem.DisplayName, myFamilyItem.Image);
                    myListViewFamily.Items.Add(myFamilyItem);
                }

            }
            MyhostNew.Child = myListViewFamily;
            tab.Background = FiPublicMethode.BrushFromColor(fiTabItem.Couleur);
            tab.Content = MyhostNew;

            _tabItems.Insert(count - 1, tab);
            initialiseCbAddFavoris();
            return tab;
        }

        /// <summary>
        /// Clicking "+" creates a tab and selects it, rebinding around the change as
        /// initialiseTabFavoris does.
        /// </summary>
        private void tabAdd_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            tabDynamic.DataContext = null;

            TabItem tab = AddTabItem();

            tabDynamic.DataContext = _tabItems;

            tabDynamic.SelectedItem = tab;
        }

        /// <summary>
        /// ouverture de la fenêtre affichant le nom, la couleur de l'onglet 
        /// </summary>
        /// <param name="sender">TabItem</param>
        /// <param name="e"></param>
        private void tab_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // The dialog is placed so its bottom edge sits at the top-left corner of the tab
            // control, and it starts with the hosted list's BackColor. On OK, the trimmed title
            // and the colour go to both the tab and its list. The combo is refreshed because it
            // shows the headers.
            TabItem tb = sender as TabItem;

            TabProperty myTabProperty = new TabProperty();

            System.Windows.Point p = tabDynamic.PointToScreen(new System.Windows.Point(0, 0));

            myTabProperty.Left = p.X;
            myTabProperty.Top = p.Y - myTabProperty.Height;
            myTabProperty.txtTitle.Text = tb.Header.ToString();

            System.Windows.Forms.ListView myListViewFamily = (tb.Content as System.Windows.Forms.Integration.WindowsFormsHost).Child as System.Windows.Forms.ListView;
            myTabProperty.Couleur = myListViewFamily.BackColor;

            var result = myTabProperty.ShowDialog();
            if (result == true)
            {
                tb.Header = myTabProperty.txtTitle.Text.Trim();
                myListViewFamily.BackColor = myTabProperty.Couleur;
                tb.Background = FiPublicMethode.BrushFromColor(myTabProperty.Couleur);
                initialiseCbAddFavoris();
            }
        }

        /// <summary>
        /// appel de la méthode AddTabItem() ajoutant un nouvel onglet
        /// </summary>
        /// <param name="sender">TabControl tabDynamic</param>
        /// <param name="e"></param>
        private void tabDynamic_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selecting the "+" tab, by mouse or keyboard, creates a new tab and selects it
            // instead, so "+" never stays selected.
            TabItem selectedTab = tabDynamic.SelectedItem as TabItem;
            if (selectedTab == null)
            {
                return;
            }
            if (selectedTab.Equals(_tabAdd))
            {
                tabDynamic.DataContext = null;

                TabItem tab = AddTabItem();

                tabDynamic.DataContext = _tabItems;

                tabDynamic.SelectedItem = tab;
            }
        }

        /// <summary>
        /// Supprimer l'onglet
        /// </summary>  
        /// <param name="sender">button</param>
        /// <param name="e"></param>
        /// 
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            // The delete button's CommandParameter is compared with tab Names. _tabNumber keeps
            // those Names unique, so SingleOrDefault finds at most one tab.
            var tabName = (sender as System.Windows.Controls.Button).CommandParameter.ToString();
            var tabItemToDelete = tabDynamic.Items.Cast<TabItem>().Where(i => i.Name.Equals(tabName)).SingleOrDefault();

            if (tabItemToDelete != null)
            {
                // _tabItems includes "+", so fewer than three items means only one favourites tab
                // is left, and deleting it is refused. That rule also guarantees that _tabItems[0]
                // below is a favourites tab.
                if (_tabItems.Count < 3)
                {
                    System.Windows.Forms.MessageBox.Show(NormeBex.Resources.DicoLanguage.ms20);
                    return;
                }
                if (System.Windows.MessageBox.Show(string.Format("{0}{1}", NormeBex.Resources.DicoLanguage.ms21, tabItemToDelete.Header), "Remove Tab", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                {
                    TabItem selectedItem = tabDynamic.SelectedItem as TabItem;
                    tabDynamic.DataContext = null;
                    _tabItems.Remove(tabItemToDelete);
                    tabDynamic.DataContext = _tabItems;

                    // If the deleted tab was selected, the first tab takes over; otherwise the
                    // earlier selection is restored after the rebinding.
                    if (selectedItem == null || selectedItem.Equals(tabItemToDelete))
                    {
                        selectedItem = _tabItems[0];
                    }
                    tabDynamic.SelectedItem = selectedItem;

                }
            }

        }

        #endregion

        /// <summary>
        /// Toggles favourites mode after leaving inserted-families mode. Row 4's height is stored
        /// first, but only when it is above 1, so the zero it gets while favourites are shown never
        /// overwrites the user's size. Example: a row at 180 is saved, set to 0 on entering, and
        /// restored to 180 on leaving.
        /// </summary>
        private void btModeAffichage_Click(object sender, RoutedEventArgs e)
        {
            DesactiverModeFamilleInsererDepuisExterieur();

            if (GridPrincipale_Row4.Height.Value > 1)
            {
                m_UserPreference.TailleGridArbors = GridPrincipale_Row4.Height.Value;
            }

            if (btModeAffichage.IsChecked == true)
            {
                AfficherTabDinamic(true);
            }
            else
            {
                AfficherTabDinamic(false);
            }
            AjusterDPI();
        }

        private void btModeFamilleInserer_Click(object sender, RoutedEventArgs e)
        {
            DesactiverModeFavorisInsererDepuisExterieur();

            if (btModeFamilleInsere.IsChecked == true)
            {
                AfficherTabFamilleInserer(true);
                // DoEvents lets the layout switch paint before the document's families are
                // collected and the tree is built.
                System.Windows.Forms.Application.DoEvents();
                RemplireTreeViewFamilleDejaInserer();
            }
            else
            {
                AfficherTabFamilleInserer(false);
            }
            AjusterDPI();
        }

        /// <summary>
        /// Affiche les familles déjà insérées dans le projet
        /// </summary>
        /// <param name="listFamilles"></param>
        /// <param name="waitBeforeAfichage"></param>
        private void UpdateTabFamilleInsere(List<Autodesk.Revit.DB.Family> listFamilles, bool waitBeforeAfichage = true)
        {
            // Icons are stored under each family's Name. Each family has its own try, so a family
            // that fails to build an item is logged and skipped while the rest are still listed. A
            // null list just empties the view.
            imageListLargeFamilleInsere.Images.Clear();
            imageListSmallFamilleInsere.Images.Clear();

            if (waitBeforeAfichage)
            {
                lisViewFamillesInsere.BeginUpdate();
            }
            lisViewFamillesInsere.Items.Clear();

            if (listFamilles != null)
            {
                foreach (Family family in listFamilles)
                {

                    try
                    {
                        FamilyItemInsere myListViewItem = new FamilyItemInsere(family);
                        lisViewFamillesInsere.Items.Add(myListViewItem);
                        imageListLargeFamilleInsere.Images.Add(family.Name, myListViewItem.Image);
                        imageListSmallFamilleInsere.Images.Add(family.Name, myListViewItem.Image);
                    }
                    catch (Exception ex)
                    {
                        Log.Message(ex, 1);
                    }
                }
            }

            if (waitBeforeAfichage)
            {
                lisViewFamillesInsere.EndUpdate();
            }
        }

        /// <summary>
        /// Inserted-families mode hides the library list and the chapter tree, shows the inserted
        /// ones in their place, disables the library controls and collapses rows 1 to 3. Leaving
        /// the mode restores the fixed heights 35, 40 and 40. Row 4 is left as it is, unlike in
        /// favourites mode.
        /// </summary>
        public void AfficherTabFamilleInserer(bool value)
        {
            if (value == true)
            {
                wINHostfamily.Visibility = Visibility.Hidden;
                wINHostfamilyInsere.Visibility = Visibility.Visible;
                txtRecherche.IsEnabled = false;
                cbBibliotheque.IsEnabled = false;
                cbMagasin.IsEnabled = false;
                listViewChapitres.Enabled = false;

                GridPrincipale_Row1.Height = new GridLength(0);
                GridPrincipale_Row2.Height = new GridLength(0);
                GridPrincipale_Row3.Height = new GridLength(0);
                WindowsHostCHapitresInsere.Visibility = Visibility.Visible;
                WindowsHostCHapitres.Visibility = Visibility.Hidden;

            }
            else
            {
                wINHostfamily.Visibility = Visibility.Visible;
                wINHostfamilyInsere.Visibility = Visibility.Hidden;
                txtRecherche.IsEnabled = true;
                cbBibliotheque.IsEnabled = true;
                cbMagasin.IsEnabled = true;
                listViewChapitres.Enabled = true;

                GridPrincipale_Row1.Height = new GridLength(35);
                GridPrincipale_Row2.Height = new GridLength(40);
                GridPrincipale_Row3.Height = new GridLength(40);
                WindowsHostCHapitresInsere.Visibility = Visibility.Hidden;
                WindowsHostCHapitres.Visibility = Visibility.Visible;

            }
        }
        /// <summary>
        /// Favourites mode hides the library list, shows the tab control and collapses rows 1 to 4.
        /// Leaving it restores rows 1 to 3 to fixed heights and row 4 to the height
        /// btModeAffichage_Click stored in TailleGridArbors.
        /// </summary>
        private void AfficherTabDinamic(bool value)
        {
            if (value == true)
            {
                wINHostfamily.Visibility = Visibility.Hidden;
                tabDynamic.Visibility = Visibility.Visible;
                txtRecherche.IsEnabled = false;
                cbBibliotheque.IsEnabled = false;
                cbMagasin.IsEnabled = false;
                listViewChapitres.Enabled = false;

                GridPrincipale_Row1.Height = new GridLength(0);
                GridPrincipale_Row2.Height = new GridLength(0);
                GridPrincipale_Row3.Height = new GridLength(0);
                GridPrincipale_Row4.Height = new GridLength(0);

            }
            else
            {
                wINHostfamily.Visibility = Visibility.Visible;
                tabDynamic.Visibility = Visibility.Hidden;
                txtRecherche.IsEnabled = true;
                cbBibliotheque.IsEnabled = true;
                cbMagasin.IsEnabled = true;
                listViewChapitres.Enabled = true;

                GridPrincipale_Row1.Height = new GridLength(35);
                GridPrincipale_Row2.Height = new GridLength(40);
                GridPrincipale_Row3.Height = new GridLength(40);
                GridPrincipale_Row4.Height = new GridLength(m_UserPreference.TailleGridArbors);
            }
        }

        /// <summary>
        /// Resizing the window runs the manual layout again; it only acts at a display scale above
        /// 1.
        /// </summary>
        private void windowPrincipale_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            AjusterDPI();
        }

        /// <summary>
        /// Registers a folder the user picks as a new library, named after its last path segment:
        /// "D:\Libs\Doors" gives "Doors". The extension is stripped, so "Doors.old" also gives
        /// "Doors". Reloading the list then selects the first library.
        /// </summary>
        private void btAddBibliotheque_Click(object sender, RoutedEventArgs e)
        {
            FolderBrowserDialog myFolderBrowserDialog = new FolderBrowserDialog();
            myFolderBrowserDialog.Description = NormeBex.Resources.DicoLanguage.ms14;
            myFolderBrowserDialog.ShowNewFolderButton = false;
            myFolderBrowserDialog.SelectedPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);

            if (myFolderBrowserDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                string sPath = myFolderBrowserDialog.SelectedPath;
                string sName = System.IO.Path.GetFileNameWithoutExtension(sPath);
                FiPublicMethode.AddNewFamilyFolderToIni(sPath, sName, false);
                ChargerBFF();
            }
        }

        /// <summary>
        /// Adds the focused library family to the tab whose header equals the button's DataContext,
        /// which is put into cbAddFavoris first. Duplicates are found by item Name within that tab.
        /// A fresh FamilyItem on the same file is added, because a WinForms ListViewItem can belong
        /// to only one list.
        /// </summary>
        private void ButtonAddFavoris_Click(object sender, RoutedEventArgs e)
        {
            if (lisViewFamilles.SelectedItems.Count > 0)
            {

                FamilyItem selectedFamily = lisViewFamilles.FocusedItem as FamilyItem;
                if (selectedFamily != null)
                {
                    cbAddFavoris.SelectedItem = (sender as System.Windows.Controls.Button).DataContext;
                    TabItem tab = null;
                    foreach (TabItem tabitem in this._tabItems)
                    {
                        if (tabitem.Header.Equals(cbAddFavoris.SelectedItem.ToString()))
                        {
                            tab = tabitem;
                            break;
                        }
                    }

                    if (tab != null)
                    {
                        System.Windows.Forms.ListView myFamilyListView = (tab.Content as System.Windows.Forms.Integration.WindowsFormsHost).Child as System.Windows.Forms.ListView;
                        if (myFamilyListView != null)
                        {

                            var familyitem = new FamilyItem(new System.IO.FileInfo(selectedFamily.fileInfo.FullName));
                            foreach (var item in myFamilyListView.Items)
                            {
                                if ((item as FamilyItem).Name == selectedFamily.Name)
                                {
                                    System.Windows.Forms.MessageBox.Show("[" + familyitem.Name + "] existe déja dans [" + tab.Name + "]", "Dralalia");
                                    return;
                                }
                            }

                            imagelistFavorisLarge.Images.Add(familyitem.DisplayName, familyitem.Image);
                            myFamilyListView.Items.Add(familyitem);
                            System.Windows.Forms.MessageBox.Show("[" + familyitem.Name + "] a été ajoutée à vos favoris avec succès.", "Dralalia");
                            return;
                        }
                    }
                }
            }
            else
            {
                System.Windows.Forms.MessageBox.Show("Veuillez sélectionner  une famille.", "Dralalia");
            }
        }

        /// <summary>
        /// sauvegarde de la liste des onglets et contenu 
        /// </summary>
        /// 
        public void SaveFavoris()
        {
            // Rebuilds the favourites model from scratch. For every tab up to the "+" tab, which
            // is last, it stores the header, the list colour and each family's full path in
            // display order. A tab that fails is reported and skipped, and the rest are still
            // written to the favourites file.
            oFiFavoris = new FiFavoris();

            //sauvegarde de l'onglet et du dossier choisi
            foreach (TabItem tb in _tabItems) // parcour tous les onglets
            {
                if (tb.Header.ToString() == "+")
                {
                    break;
                }

                try
                {
                    System.Windows.Forms.ListView myFamilyListView = (tb.Content as System.Windows.Forms.Integration.WindowsFormsHost).Child as System.Windows.Forms.ListView;
                    FiTabItem fiTabItem = new FiTabItem(tb.Header.ToString());
                    fiTabItem.Couleur = myFamilyListView.BackColor;

                    foreach (var item in myFamilyListView.Items) //parcour tous les fichier de l'onglet
                    {
                        FamilyItem oFamilyItem = item as FamilyItem;
                        if (oFamilyItem != null)
                        {
                            fiTabItem.ListeFamilyItems.Add(oFamilyItem.fileInfo.FullName);
                        }
                    }
                    oFiFavoris.listFiTabItem.Add(fiTabItem);
                }


                catch (Exception exe)
                {
                    System.Windows.Forms.MessageBox.Show(exe.ToString());
                }

            }

            FiPublicMethode.SaveFavorisSerialize(oFiFavoris, FiPublicMethode.sPathUserFavoris);
        }

        public FiFavoris LoadFavoris()
        {
            // initialiseTabFavoris substitutes an empty model when this returns null.
            return FiPublicMethode.LoadFavoris(FiPublicMethode.sPathUserFavoris);
        }


        private void lisViewFamilles_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        private void btRemoveBibliotheque_Click(object sender, RoutedEventArgs e)
        {
            // Offers the libraries returned by GetlistBibliotheque(true) for removal in a dialog;
            // with none, only a message is shown. On OK the library list is reloaded, which
            // selects the first remaining library.
            List<string> listBiblioPath = new List<string>();
            listBiblioPath.AddRange(FiPublicMethode.GetlistBibliotheque(true));
            if (listBiblioPath.Count == 0)
            {
                FiTaskDialog.Show(NormeBex.Resources.DicoLanguage.ms22, "", "Dralalia");
                return;
            }
            List<Bible> listBible = new List<Bible>();
            foreach (string slistBiblioPath in listBiblioPath)
            {
                listBible.Add(new Bible(slistBiblioPath));
            }

            DeleteBiblio myDeleteBiblio = new DeleteBiblio();
            myDeleteBiblio.ListBible = listBible;

            var result = myDeleteBiblio.ShowDialog();
            if (result == true)
            {
                ChargerBFF();
            }
        }

        private void windowPrincipale_ContentRendered(object sender, EventArgs e)
        {
            // The first chapter is selected again on every render, since this call comes before
            // the _shown check.
            SelectionnerLastOrDefaultCHapitre();
            if (_shown)
            {
                return;
            }
            _shown = true;

        }

        /// <summary>
        /// Selects the top node's first child, or the top node itself when it has none, and scrolls
        /// it into view; LastSelectedChapitre is not read here. The selection raises
        /// listViewChapitres_AfterSelect, which lists that folder. With no top node nothing
        /// happens.
        /// </summary>
        private void SelectionnerLastOrDefaultCHapitre()
        {
            try
            {
                System.Windows.Forms.TreeNode firstnode = listViewChapitres.TopNode;
                if (firstnode != null)
                {
                    System.Windows.Forms.TreeNode firstChapitrenode = firstnode;

                    System.Windows.Forms.TreeNode currentnode = firstnode.FirstNode;
                    if (currentnode != null)
                    {
                        firstChapitrenode = currentnode;
                    }

                    listViewChapitres.SelectedNode = firstChapitrenode;
                    listViewChapitres.SelectedNode.EnsureVisible();
                    listViewChapitres.Focus();
                }
            }
            catch (Exception myException)
            {
                Log.Message(myException, 0);
            }
        }




        /// <summary>
        /// Display scale factors cached by AjusterDPI on its first call; zero means they have not
        /// been read yet.
        /// </summary>
        private double matrixWidth = 0;
        private double matrixHeight = 0;

        /// <summary>
        /// Scans the favourites tabs in order, removes the first selected family it finds, reports
        /// it and returns. Only when no tab has a selection does it save the favourites and ask the
        /// user to pick a family.
        /// </summary>
        private void btRemoveFavoris_Click(object sender, RoutedEventArgs e)
        {
            foreach (TabItem item in this._tabItems)
            {
                if (item.Header.ToString() == "+")
                {
                    break;
                }

                try
                {
                    System.Windows.Forms.ListView myFamilyListView = (item.Content as System.Windows.Forms.Integration.WindowsFormsHost).Child as System.Windows.Forms.ListView;

                    foreach (var item2 in myFamilyListView.Items)
                    {
                        if ((item2 as System.Windows.Forms.ListViewItem).Selected)
                        {
                            FamilyItem listViewItem = item2 as FamilyItem;
                            if (listViewItem != null)
                            {
                                myFamilyListView.Items.Remove(listViewItem);

                                System.Windows.Forms.MessageBox.Show("[" + listViewItem.Name + "] a été supprimée de la liste des favoris.", "Dralalia");

                                return;
                            }

                        }
                    }
                }
                catch (Exception Exe)
                {
                    System.Windows.Forms.MessageBox.Show(Exe.ToString());
                }


            }

            this.SaveFavoris();
            System.Windows.Forms.MessageBox.Show("Veuillez sélectionner  une famille de la liste des favoris.", "Dralalia");
        }

        private void btNotice_Click(object sender, RoutedEventArgs e)
        {
            if (FiPublicMethode.IsZalsarenRmep)
            {
                FiTaskDialog.Show("La notice d'utilisation sera disponible prochainement.", "", "Dralalia");
                return;
            }

            // The notice is looked for two folders above the assembly's folder: an assembly in
            // "C:\A\B\C" gives a Notices folder under "C:\A". It opens in the file's default
            // application, and a missing file or a failed start is reported in a dialog.
            string DralaliaPath = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            string UserRulesPath = Directory.GetParent(Directory.GetParent(DralaliaPath).FullName).FullName;
            string NoticePath = System.IO.Path.Combine(UserRulesPath, "Notices\\DralaliaRmep.pdf");


            if (File.Exists(NoticePath))
            {
                try
                {

                    System.Diagnostics.Process.Start(NoticePath);
                }
                catch (Exception ex)
                {
                    FiTaskDialog.Show(ex.Message + " err1245", "", "Dralalia");
                }
            }
            else
            {
                FiTaskDialog.Show(NoticePath + "   n'existe pas.", "", "Dralalia");
            }
        }

        /// <summary>
        /// Shows one of two about boxes, depending on FiPublicMethode.IsZalsarenRmep.
        /// </summary>
        private void btAbout_Click(object sender, RoutedEventArgs e)
        {
            if (FiPublicMethode.IsZalsarenRmep)
            {
                AboutBoxZalsaren oAbout = new AboutBoxZalsaren();
                oAbout.ShowDialog();
                return;
            }
            AboutBox oAbout2 = new AboutBox();
            oAbout2.ShowDialog();
        }


        /// <summary>
        /// Chargement des DPI
        /// </summary>
        /// 
        public void AjusterDPI()
        {


            // The device transform is read once and cached. M11 and M22 are the horizontal and
            // vertical scale: 1.0 at 96 DPI and 1.5 at 144 DPI.
            if (matrixWidth == 0)
            {
                Matrix m = System.Windows.PresentationSource.FromVisual(this).CompositionTarget.TransformToDevice;
                matrixWidth = m.M11;
                matrixHeight = m.M22;
            }

            // Layout is set by hand only at a scale above 1. Column 1 takes the width left beside
            // column 2, and row 6 takes the height left after the other rows. Example:
            // ActualHeight 700 with the other rows summing to 450 sets row 6 to 250. A zero or
            // negative remainder leaves that size unchanged.
            if (matrixWidth > 1)
            {
                if (this.ActualWidth - GridPrincipale_Col2.Width.Value > 0)
                {
                    GridPrincipale_Col1.Width = new GridLength(this.ActualWidth - GridPrincipale_Col2.Width.Value);
                }

                double Hauteur = this.ActualHeight - GridPrincipale_Row0.Height.Value - GridPrincipale_Row1.Height.Value
                    - GridPrincipale_Row2.Height.Value - GridPrincipale_Row3.Height.Value - GridPrincipale_Row4.Height.Value -
                    GridPrincipale_Row5.Height.Value - GridPrincipale_Row7.Height.Value;
                if (Hauteur > 0)
                {
                    GridPrincipale_Row6.Height = new GridLength(Hauteur);
                }
            }

        }

        /// <summary>
        /// While the splitter is dragged, resizes of the tree host run the layout again so row 6
        /// follows. Outside a drag these resizes are ignored.
        /// </summary>
        private void WindowsHostCHapitres_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (_isGridSplitterMoving)
            {
                AjusterDPI();
            }
        }

        /// <summary>
        /// Set by the splitter's DragStarted handler and cleared by DragCompleted.
        /// </summary>
        private bool _isGridSplitterMoving = false;

        private void splitterPrincipale_DragStarted(object sender, System.Windows.Controls.Primitives.DragStartedEventArgs e)
        {
            _isGridSplitterMoving = true;
        }

        private void splitterPrincipale_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            _isGridSplitterMoving = false;
        }

        /// <summary>
        /// Menu contextuel de la liste des familles
        /// </summary>
        /// 
        System.Windows.Forms.MenuItem menuShowDocumentation;
        System.Windows.Forms.MenuItem menuAddToFavoris;
        System.Windows.Forms.MenuItem menuNameFavoris;
        /// <summary>
        /// Family the last right press opened a menu for. It is reset on every press and read by
        /// the menu's click handlers.
        /// </summary>
        FamilyItem mySelectedFamilyFromMenu;
        /// <summary>
        /// Rebuilds the library list's context menu on every mouse press; a left press leaves it
        /// empty. A right press on a focused family builds, in order: documentation at index 0, a
        /// separator, add-to-favourites at index 2 with one child per tab, then a separator and
        /// open-folder unless the file is encrypted. Entries are addressed by index, so this order
        /// must be kept.
        /// </summary>
        private void lisViewFamilles_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            lisViewFamilles.ContextMenu.MenuItems.Clear();
            mySelectedFamilyFromMenu = null;
            if (e.Button == System.Windows.Forms.MouseButtons.Right)
            {
                if (lisViewFamilles.SelectedItems.Count > 0)
                {
                    FamilyItem selectedFamily = lisViewFamilles.FocusedItem as FamilyItem;
                    if (selectedFamily != null)
                    {
                        mySelectedFamilyFromMenu = selectedFamily;

                        menuShowDocumentation = new System.Windows.Forms.MenuItem();
                        menuShowDocumentation.Text = NormeBex.Resources.DicoLanguage.ms8;
                        lisViewFamilles.ContextMenu.MenuItems.Add(menuShowDocumentation);
                        menuShowDocumentation.Click += new System.EventHandler(this.OpenDocumentation);


                        // The PDF is looked for next to the family, under the same name:
                        // "C:\Lib\Door.RFA" becomes "c:\lib\door.pdf". Lowercasing lets the
                        // Replace catch ".RFA", and File.Exists still finds the file because
                        // Windows paths ignore case. When the PDF exists, the documentation entry
                        // gets two children, with the PDF path kept in the PDF item's Tag.
                        string filepdf = selectedFamily.fileInfo.FullName.ToLowerInvariant().Replace(".rfa", ".pdf");
                        if (File.Exists(filepdf))
                        {
                            System.Windows.Forms.MenuItem myPDFmenu = new System.Windows.Forms.MenuItem(NormeBex.Resources.DicoLanguage.ms13, new System.EventHandler(this.OpenPDF));
                            myPDFmenu.Tag = filepdf;
                            System.Windows.Forms.MenuItem myDocumentation = new System.Windows.Forms.MenuItem("Ouvrir fiche documentation et tags", new System.EventHandler(OpenDocumentation));
                            lisViewFamilles.ContextMenu.MenuItems[0].MenuItems.Add(myDocumentation);
                            lisViewFamilles.ContextMenu.MenuItems[0].MenuItems.Add(myPDFmenu);
                        }

                        lisViewFamilles.ContextMenu.MenuItems.Add("-");
                        menuAddToFavoris = new System.Windows.Forms.MenuItem();
                        menuAddToFavoris.Text = NormeBex.Resources.DicoLanguage.frm36;
                        lisViewFamilles.ContextMenu.MenuItems.Add(menuAddToFavoris);
                        try
                        {
                            foreach (TabItem item in this._tabItems)
                            {

                                if (!item.Header.Equals("+"))
                                {
                                    menuNameFavoris = new System.Windows.Forms.MenuItem();
                                    menuNameFavoris.Text = NormeBex.Resources.DicoLanguage.frm26 + " " + item.Header.ToString();
                                    // The tab itself goes into Tag, so ClickAddToFavoris reaches
                                    // its list directly instead of matching headers.
                                    menuNameFavoris.Tag = item;
                                    menuNameFavoris.Click += new System.EventHandler(ClickAddToFavoris);
                                    lisViewFamilles.ContextMenu.MenuItems[2].MenuItems.Add(menuNameFavoris);
                                }
                            }
                        }
                        catch (Exception exe)
                        {
                            System.Windows.Forms.MessageBox.Show(exe.ToString());
                        }

                        if (!FiPublicMethode.IsEncrepted(selectedFamily.fileInfo.FullName))
                        {

                            lisViewFamilles.ContextMenu.MenuItems.Add("-");
                            lisViewFamilles.ContextMenu.MenuItems.Add(new System.Windows.Forms.MenuItem(NormeBex.Resources.DicoLanguage.ms7, new System.EventHandler(this.OpenFolderFIle)));

                        }

                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Starts the PDF path stored in the clicked item's Tag, maximized, and shows any failure
        /// in a dialog. Close only releases this Process object.
        /// </summary>
        private void OpenPDF(object sender, EventArgs e)
        {
            try
            {
                string filepdf = (sender as System.Windows.Forms.MenuItem).Tag.ToString();
                var myProcess = new Process { StartInfo = { FileName = filepdf, WindowStyle = ProcessWindowStyle.Maximized } };
                myProcess.Start();
                myProcess.Close();
            }
            catch (Exception exc)
            {
                FiTaskDialog.Show(exc.Message, "", "Dralalia");
            }
        }

        /// <summary>
        /// Opens Explorer on the family's folder. The path is quoted so spaces stay part of one
        /// argument; any failure is ignored.
        /// </summary>
        private void OpenFolderFIle(object sender, EventArgs e)
        {
            if (mySelectedFamilyFromMenu != null)
            {
                string directorypath = mySelectedFamilyFromMenu.fileInfo.DirectoryName;
                try
                {
                    Process.Start("explorer.exe", "\"" + directorypath + "\"");
                }

                catch { }
            }
        }

        /// <summary>
        /// Adds the menu's family to the tab stored in the menu item's Tag, refusing it when an
        /// item with the same Name is already there. The favourites are then saved straight away.
        /// </summary>
        private void ClickAddToFavoris(object sender, EventArgs e)
        {
            System.Windows.Forms.MenuItem myMenuItem = sender as System.Windows.Forms.MenuItem;
            if (myMenuItem == null)
            {
                System.Windows.Forms.MessageBox.Show("erreur 45812");
                return;
            }
            TabItem myTabItem = myMenuItem.Tag as TabItem;
            if (myTabItem == null)
            {
                System.Windows.Forms.MessageBox.Show("erreur 45813");
                return;
            }

            System.Windows.Forms.ListView myFamilyListView = (myTabItem.Content as System.Windows.Forms.Integration.WindowsFormsHost).Child as System.Windows.Forms.ListView;

            if (myFamilyListView != null)
            {
                var familyitem = new FamilyItem(new System.IO.FileInfo(mySelectedFamilyFromMenu.fileInfo.FullName));
                foreach (var item in myFamilyListView.Items)
                {
                    if ((item as FamilyItem).Name == mySelectedFamilyFromMenu.Name)
                    {
                        System.Windows.Forms.MessageBox.Show("[" + familyitem.Name + "] " + NormeBex.Resources.DicoLanguage.ms10 + " [" +
                            myTabItem.Name + "]", "Dralalia");
                        return;
                    }
                }
                imagelistFavorisLarge.Images.Add(familyitem.DisplayName, familyitem.Image);
                myFamilyListView.Items.Add(familyitem);
                System.Windows.Forms.MessageBox.Show("[" + familyitem.Name + "] " + NormeBex.Resources.DicoLanguage.ms9, "Dralalia");
                SaveFavoris();
            }
        }

        /// <summary>
        /// Same documentation flow as the right-button drag in lisViewFamilles_MouseMove, for the
        /// family the menu was opened on.
        /// </summary>
        private void OpenDocumentation(object sender, EventArgs e)
        {
            WindowFamilyDoc oWindowFamilyDoc = new WindowFamilyDoc(mySelectedFamilyFromMenu, m_DataManager);
            bool? result = oWindowFamilyDoc.ShowDialog();
            if (result == true)
            {
                m_DataManager.Bible.UpdateDbRecherche(true);
                AfficherRepertoireDansListViewFamille(m_UserPreference.LastSelectedChapitre);
            }
        }

        /// <summary>
        /// Every favourites list follows the same rule: its menu is emptied on each press, and gets
        /// a single remove entry only after a right press on a focused family.
        /// </summary>
        private void lisViewFamillesFavoris_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            System.Windows.Forms.ListView myListView = sender as System.Windows.Forms.ListView;
            myListView.ContextMenu.MenuItems.Clear();
            if (e.Button == System.Windows.Forms.MouseButtons.Right)
            {
                if (myListView.SelectedItems.Count > 0)
                {
                    FamilyItem selectedFamily = myListView.FocusedItem as FamilyItem;
                    if (selectedFamily != null)
                    {
                        System.Windows.Forms.MenuItem myMenu = new System.Windows.Forms.MenuItem(NormeBex.Resources.DicoLanguage.ms11, new System.EventHandler(ClickDeleteFromFavoris));
                        myListView.ContextMenu.MenuItems.Add(myMenu);
                    }
                }
            }
        }

        /// <summary>
        /// Scans the favourites tabs in order, removes the first selected family it finds and
        /// returns at once. Reaching the "+" tab ends the scan.
        /// </summary>
        private void ClickDeleteFromFavoris(object sender, EventArgs e)
        {

            foreach (TabItem item in this._tabItems)
            {
                if (item.Header.ToString() == "+")
                {
                    return;
                }

                try
                {
                    System.Windows.Forms.ListView myFamilyListView = (item.Content as System.Windows.Forms.Integration.WindowsFormsHost).Child as System.Windows.Forms.ListView;

                    foreach (var item2 in myFamilyListView.Items)
                    {
                        if ((item2 as System.Windows.Forms.ListViewItem).Selected)
                        {
                            FamilyItem listViewItem = item2 as FamilyItem;
                            if (listViewItem != null)
                            {
                                myFamilyListView.Items.Remove(listViewItem);

                                return;
                            }
                        }
                    }
                    this.SaveFavoris();
                }
                catch (Exception Exe)
                {
                    System.Windows.Forms.MessageBox.Show(Exe.ToString());
                }

            }
        }

        /// <summary>
        /// Double-clicking the ribbon forces it minimized. Marking the event handled stops it from
        /// travelling further up the element tree.
        /// </summary>
        private void myRubban_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            System.Windows.Controls.Ribbon.Ribbon myRibbon = sender as System.Windows.Controls.Ribbon.Ribbon;
            if (myRibbon != null)
            {
                myRibbon.IsMinimized = true;
            }
            e.Handled = true;
        }
    }
}
