/*
 * Exercises the family browser's behaviour that needs no window, on files that TestFiles builds in
 * a new temporary folder per test: a library's stores, a family's name and picture, the search
 * index and its XML form, documentation, tags, favourites, preferences, the library list kept in
 * the ini file, and dropping families into a document. The ini test resets FiPublicMethode's
 * defaults to a new folder before it adds or removes libraries. The drop tests build the
 * application, UI application and document by hand and set the active UI document before any drop,
 * because the assertions look for the loaded family and the placed instances in that document.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Xunit;

namespace NormeBex.Tests
{
    /// <summary>
    /// What the browser does that runs without WPF, one test each.
    /// </summary>
    public class BrowserTests
    {
        [Fact]
        public void BrowsingALibraryListsItsStoresSortedAndNamesFamiliesFromTheirDocumentation()
        {
            // The test expects exactly "alpha" and "zeta", in that order, although "zeta" is made
            // first: stores are the library's subfolders, sorted by name.
            string sLib = TestFiles.NewFolder();
            Directory.CreateDirectory(Path.Combine(sLib, "zeta"));
            string sPath = TestFiles.Rfa(Path.Combine(sLib, "alpha"), "door.rfa");
            // This empty .rfa sits directly in the library, not in a subfolder, and must not show
            // up among the stores.
            File.WriteAllText(Path.Combine(sLib, "top.rfa"), "");
            // The documentation has the family's path with an .xml extension, and its "Porte"
            // replaces the file name; window.rfa has no documentation and keeps its file name
            // without the extension.
            FamilyDocumentation.SaveFamilyDocumentation(new FamilyDocumentation { DisplayName = "Porte" }, Path.ChangeExtension(sPath, ".xml"));

            var dataManager = new DataManager(new Bible(sLib));

            Assert.Equal(new[] { "alpha", "zeta" }, dataManager.Magasins.Select(m => m.Nom));
            Assert.Equal("Porte", new FamilyItem(new FileInfo(sPath)).DisplayName);
            Assert.Equal("window", new FamilyItem(new FileInfo(TestFiles.Rfa(sLib, "window.rfa"))).DisplayName);
        }

        [Fact]
        public void ALibraryIsWrittenToXmlWithoutItsSearchIndexAndReadBack()
        {
            // The library folder is named "familles" so that the name read back can be checked
            // against the last folder of the path.
            string sLib = Path.Combine(TestFiles.NewFolder(), "familles");
            TestFiles.Rfa(sLib, "door.rfa");
            var bible = new Bible(sLib);
            // The index is filled before writing, so the null after reading back shows that the
            // XML leaves it out, not that it was never built.
            bible.UpdateDbRecherche(true);
            var xs = new System.Xml.Serialization.XmlSerializer(typeof(Bible));
            var writer = new StringWriter();

            xs.Serialize(writer, bible);
            var lu = (Bible)xs.Deserialize(new StringReader(writer.ToString()));

            Assert.Equal("familles", lu.Name);
            Assert.Equal(sLib, lu.Path);
            Assert.Equal(bible.PathTagsFIle, lu.PathTagsFIle);
            Assert.Null(lu.BdRecherche);
        }

        [Fact]
        public void FamilyPictureComesFromTheBmpThenThePreviewThenThePlaceholderAndIsTaggedForATypeCatalogue()
        {
            string sLib = TestFiles.NewFolder();
            // This family has a 30-pixel preview inside and a 20-pixel .bmp beside it; a width of
            // 20 shows that the .bmp is taken first.
            string sBmp = TestFiles.Rfa(sLib, "withbmp.rfa", TestFiles.Png(30, 30));
            using (var bmp = new Bitmap(20, 20)) bmp.Save(Path.ChangeExtension(sBmp, ".bmp"));
            string sPreview = TestFiles.Rfa(sLib, "withpreview.rfa", TestFiles.Png(30, 30));
            // With neither a .bmp nor a preview, the family gets a 64-pixel placeholder.
            string sNothing = TestFiles.Rfa(sLib, "nothing.rfa");
            string sCatalogue = TestFiles.Rfa(sLib, "catalogue.rfa", TestFiles.Png(30, 30));
            // A .txt beside the family, in the header-and-rows layout of a type catalogue, turns
            // its 30-pixel preview into a 250 by 250 picture.
            File.WriteAllText(Path.ChangeExtension(sCatalogue, ".txt"), ",Largeur##LENGTH##MILLIMETERS\nT1,100\n");

            Assert.Equal(20, new FamilyItem(new FileInfo(sBmp)).Image.Width);
            Assert.Equal(30, new FamilyItem(new FileInfo(sPreview)).Image.Width);
            Assert.Equal(64, new FamilyItem(new FileInfo(sNothing)).Image.Width);
            Image tagged = new FamilyItem(new FileInfo(sCatalogue)).Image;
            Assert.Equal(new Size(250, 250), tagged.Size);
        }

        [Fact]
        public void SearchIndexHoldsFileNameDocumentationAndTagsOfEachValidFamily()
        {
            string sRoot = TestFiles.NewFolder();
            string sLib = Path.Combine(sRoot, "familles");
            string sPath = TestFiles.Rfa(Path.Combine(sLib, "portes"), "door.rfa");
            // This name with .0001 before the extension is not a valid family (see RulesTests), so
            // it must not get a key in the index.
            TestFiles.Rfa(sLib, "door.0001.rfa");
            FamilyDocumentation.SaveFamilyDocumentation(new FamilyDocumentation { DisplayName = "Porte", Mark = "Acme" }, Path.ChangeExtension(sPath, ".xml"));
            var tags = new TagsFamily();
            // Tags are keyed by file name, not path, and Tags.xml is saved in the folder above the
            // library, which the test expects the library to read.
            tags.AddOrModify(new TagFamily("door.rfa", new List<string> { "coupe-feu" }));
            TagsFamily.Save(tags, Path.Combine(sRoot, "Tags.xml"));

            var bible = new Bible(sLib);
            bible.UpdateDbRecherche(true);

            Assert.Equal(new[] { sPath }, bible.BdRecherche.Keys);
            // The entry joins the file name without extension, the documentation's search string
            // and the family's tags.
            Assert.Equal("door Porte Acme coupe-feu", bible.BdRecherche[sPath]);
        }

        [Fact]
        public void DocumentationAndTagsAreSavedAndReadBack()
        {
            string sFolder = TestFiles.NewFolder();
            string sDoc = Path.Combine(sFolder, "door.xml");
            Assert.True(FamilyDocumentation.SaveFamilyDocumentation(new FamilyDocumentation { DisplayName = "Porte", hasAssistant = true }, sDoc));
            FamilyDocumentation doc = FamilyDocumentation.LoadFamilyDocumentation(sDoc);
            Assert.Equal("Porte", doc.DisplayName);
            Assert.True(doc.hasAssistant);

            string sTags = Path.Combine(sFolder, "Tags.xml");
            var tags = new TagsFamily();
            tags.AddOrModify(new TagFamily("door.rfa", new List<string> { "old" }));
            // The same file name in another case replaces the first entry, so "old" is gone after
            // reading back.
            tags.AddOrModify(new TagFamily("DOOR.rfa", new List<string> { "bois", "int" }));
            tags.AddOrModify(new TagFamily("pump.rfa", new List<string> { "eau" }));
            Assert.True(TagsFamily.Save(tags, sTags));

            TagsFamily lu = TagsFamily.Load(sTags);
            // The name is matched whatever its case.
            Assert.Equal(new[] { "bois", "int" }, lu.GetListTags("Door.RFA"));
            // "ALL" gives the tags of every family, in the order they were added.
            Assert.Equal(new[] { "bois", "int", "eau" }, lu.GetListTags("ALL"));
            // A family without tags gives null, not an empty list.
            Assert.Null(lu.GetListTags("valve.rfa"));
        }

        [Fact]
        public void FavouritesAreWrittenAndReadBackWithTheirColourAndFamilies()
        {
            // The "DorteLor" folder does not exist yet, so the save has to create it for the load
            // that follows to find the file.
            string sPath = Path.Combine(TestFiles.NewFolder(), "DorteLor", "Favoris.xml");
            var favoris = new FiFavoris();
            var tab = new FiTabItem("Plomberie") { Couleur = Color.FromArgb(255, 10, 20, 30) };
            tab.ListeFamilyItems.Add("/lib/door.rfa");
            favoris.listFiTabItem.Add(tab);

            Assert.True(FiPublicMethode.SaveFavorisSerialize(favoris, sPath));
            FiTabItem lu = FiPublicMethode.LoadFavoris(sPath).listFiTabItem.Single();

            Assert.Equal("Plomberie", lu.Name);
            // Colours are compared as ARGB numbers, because Color equality also weighs the
            // colour's name and kind, not only its value.
            Assert.Equal(tab.Couleur.ToArgb(), lu.Couleur.ToArgb());
            Assert.Equal(new[] { "/lib/door.rfa" }, lu.ListeFamilyItems);
        }

        [Fact]
        public void PreferencesAreWrittenAndReadBackWithThePaneGuidKept()
        {
            string sFolder = TestFiles.NewFolder();
            string sPath = Path.Combine(sFolder, "DorteLor", "UserPreference.xml");
            var preference = new UserPreference { FontSize = 14, LastSelectedBible = "familles", affichageListViewFamily = System.Windows.Forms.View.Tile };

            Assert.True(FiPublicMethode.SaveUserPreference(preference, sPath));
            UserPreference lu = FiPublicMethode.LoadUserPreference(sPath);

            // The GUID is never set here, so the test checks that the value the new preference
            // started with comes back unchanged.
            Assert.Equal(preference.guidBrowser, lu.guidBrowser);
            Assert.Equal(14, lu.FontSize);
            Assert.Equal("familles", lu.LastSelectedBible);
            Assert.Equal(System.Windows.Forms.View.Tile, lu.affichageListViewFamily);
            // A missing file and a cut-off XML document both give null rather than an exception.
            Assert.Null(FiPublicMethode.LoadUserPreference(Path.Combine(sFolder, "absent.xml")));
            File.WriteAllText(Path.Combine(sFolder, "abime.xml"), "<UserPreference>");
            Assert.Null(FiPublicMethode.LoadUserPreference(Path.Combine(sFolder, "abime.xml")));
        }

        [Fact]
        public void ALibraryIsListedOnceAndAMissingFolderIsLeftOutOfTheListThatLoads()
        {
            string sFolder = TestFiles.NewFolder();
            // After this call with a path in a new folder, the test expects the library list to be
            // empty.
            FiPublicMethode.ReintialiseDefaultValues(Path.Combine(sFolder, "DorteLor.dll"));
            string sLib = TestFiles.NewFolder();
            string sMissing = Path.Combine(sFolder, "absent");

            FiPublicMethode.AddNewFamilyFolderToIni(sLib, "lib", true);
            // The same path added again is listed once.
            FiPublicMethode.AddNewFamilyFolderToIni(sLib, "lib", true);
            FiPublicMethode.AddNewFamilyFolderToIni(sMissing, "absent", true);

            // Asking with true includes folders that do not exist; false leaves them out.
            Assert.Equal(new[] { sLib, sMissing }, FiPublicMethode.GetlistBibliotheque(true));
            Assert.Equal(new[] { sLib }, FiPublicMethode.GetlistBibliotheque(false));
            FiPublicMethode.RemoveFamilyFolderFromIni(new List<string> { sLib });
            Assert.Equal(new[] { sMissing }, FiPublicMethode.GetlistBibliotheque(true));
        }

        [Fact]
        public void DroppingAFamilyLoadsItKeepsItsFirstTypeAndStartsThePlacement()
        {
            var application = new Application();
            var uiApp = new UIApplication(application);
            var document = new Document(application);
            uiApp.ActiveUIDocument = new UIDocument(uiApp, document);
            string sPath = TestFiles.Rfa(TestFiles.NewFolder(), "door.rfa");

            var item = new FamilyItem(new FileInfo(sPath));
            // The first drop loads the family into the active document and places one instance.
            UIApplication.DoDragDrop(new System.Windows.Forms.DataObject(), new FiLoadFamilyFromDrag(item));
            var again = new FamilyItem(new FileInfo(sPath));
            // A new item for the same file takes the family already loaded, so the assertion finds
            // the same Family object.
            UIApplication.DoDragDrop(new System.Windows.Forms.DataObject(), new FiLoadFamilyFromDrag(again));
            // The third drop starts from the loaded family itself, with null data, and places a
            // third instance of the same first type.
            UIApplication.DoDragDrop(null, new FiLoadFamilyFromDrag(new FamilyItemInsere(item.Family)));

            Assert.Equal("door", item.Family.Name);
            Assert.Same(item.Family, again.Family);
            Assert.Same(document.GetElement(item.Family.GetFamilySymbolIds().First()), item.FamilySymbol);
            var placed = new FilteredElementCollector(document).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>().ToList();
            Assert.Equal(3, placed.Count);
            Assert.All(placed, p => Assert.Same(item.FamilySymbol, p.Symbol));
        }

        [Fact]
        public void AFamilyDroppedOnADuctGetsItsDiameterSet()
        {
            var application = new Application();
            var uiApp = new UIApplication(application);
            var document = new Document(application);
            uiApp.ActiveUIDocument = new UIDocument(uiApp, document);
            var item = new FamilyItem(new FileInfo(TestFiles.Rfa(TestFiles.NewFolder(), "bouche.rfa")));
            UIApplication.DoDragDrop(null, new FiLoadFamilyFromDrag(item));
            // The parameter can only be added after the first drop, since the type exists only
            // once the family is loaded.
            item.FamilySymbol.Parameters.Add(new Parameter(item.FamilySymbol, "Gaine.Diam"));
            var duct = document.Add(new Autodesk.Revit.DB.Mechanical.Duct { Name = "Gaine" });
            duct.Parameters.Add(new Parameter(duct, "Diamètre"));

            // The message box that then names the duct needs a display, which this run has not.
            Record.Exception(() => UIApplication.DoDragDrop(null, new FiLoadFamilyFromDrag(item)));

            // Last() picks this drop's instance, as the first drop placed one too.
            FamilyInstance placed = new FilteredElementCollector(document).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>().Last();
            // The asserts show that hosting on the duct and setting the value happen before the
            // exception swallowed above.
            Assert.Same(duct, placed.Host);
            Assert.Equal("250", placed.GetParameters("Gaine.Diam")[0].AsValueString());
        }
    }
}
