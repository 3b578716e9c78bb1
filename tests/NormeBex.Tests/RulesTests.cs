/*
 * Checks the rules under the browser: which files count as families, how a documentation's search
 * string is built, how an unreadable family is told apart and kept from loading, whether folders
 * can be read, and when the search index is rebuilt. The last test depends on the order of its
 * calls, because each UpdateDbRecherche sees only the files added before it.
 */
using System.IO;
using Xunit;

namespace NormeBex.Tests
{
    /// <summary>
    /// The rules under the browser's listing, search and loading of families.
    /// </summary>
    public class RulesTests
    {
        [Fact]
        public void OnlyAnExistingRfaWithoutDotZeroZeroIsAValidFamily()
        {
            string sFolder = TestFiles.NewFolder();
            foreach (string sName in new[] { "door.RFA", "door.0001.rfa", "door.txt" })
            {
                File.WriteAllText(Path.Combine(sFolder, sName), "");
            }

            // The extension is matched whatever its case.
            Assert.True(FamilyItem.isValideFamille(new FileInfo(Path.Combine(sFolder, "door.RFA"))));
            // A name with .0001 before the extension is refused, as are another extension and a
            // missing file.
            Assert.False(FamilyItem.isValideFamille(new FileInfo(Path.Combine(sFolder, "door.0001.rfa"))));
            Assert.False(FamilyItem.isValideFamille(new FileInfo(Path.Combine(sFolder, "door.txt"))));
            Assert.False(FamilyItem.isValideFamille(new FileInfo(Path.Combine(sFolder, "absent.rfa"))));
        }

        [Fact]
        public void SearchStringJoinsTheFilledFieldsThenOneKeywordPerFlag()
        {
            var doc = new FamilyDocumentation { DisplayName = "Pompe", Model = "X2", EditorName = "Acme", IsTthEauCompatible = true, IsDralaliaDuctCompatible = true, isSaniWinCompatible = true, hasAssistant = true };
            // Fields come first, in this order, then one keyword for each flag that is set.
            Assert.Equal("Pompe X2 Acme ttheau fisaduct saniwin assistant", doc.GetChaineRecherce());
            // With only Mark filled, the result keeps a leading space, so the string is not
            // trimmed.
            Assert.Equal(" Legrand", new FamilyDocumentation { Mark = "Legrand" }.GetChaineRecherce());
        }

        [Fact]
        public void AFamilyThatIsNotACompoundFileIsTakenAsEncrypted()
        {
            string sFolder = TestFiles.NewFolder();
            string sTexte = Path.Combine(sFolder, "texte.rfa");
            File.WriteAllText(sTexte, "pas une famille du tout");

            // A real compound file reads as not encrypted, plain text as encrypted, and a missing
            // file as not encrypted rather than as an error.
            Assert.False(FiPublicMethode.IsEncrepted(TestFiles.Rfa(sFolder, "door.rfa")));
            Assert.True(FiPublicMethode.IsEncrepted(sTexte));
            Assert.False(FiPublicMethode.IsEncrepted(Path.Combine(sFolder, "absent.rfa")));
        }

        [Fact]
        public void AnEncryptedFamilyIsNotLoadedWithoutTheDecryptionLibrary()
        {
            string sPath = Path.Combine(TestFiles.NewFolder(), "crypte.rfa");
            File.WriteAllText(sPath, "contenu chiffré");
            var application = new Autodesk.Revit.ApplicationServices.Application();

            var item = new FamilyItem(new FileInfo(sPath));

            // No preview can be read from plain text, so the item gets the 64-pixel placeholder.
            Assert.Equal(64, item.Image.Width);
            // LoadFamily returns false and Family stays null.
            Assert.False(item.LoadFamily(new Autodesk.Revit.DB.Document(application)));
            Assert.Null(item.Family);
        }

        [Fact]
        public void AFolderCanBeReadWithItsSubFoldersAndAMissingOneCannot()
        {
            string sFolder = TestFiles.NewFolder();
            Directory.CreateDirectory(Path.Combine(sFolder, "a", "b"));

            // The folder counts as readable with and without the flag; a missing one does not.
            Assert.True(FiPublicMethode.CanReadAllfolders(sFolder, true));
            Assert.True(FiPublicMethode.CanReadAllfolders(sFolder, false));
            Assert.False(FiPublicMethode.CanReadAllfolders(Path.Combine(sFolder, "absent"), true));
        }

        [Fact]
        public void SearchIndexIsRebuiltOnlyWhenAskedOrWhenItHoldsTwoFamiliesOrFewer()
        {
            string sLib = Path.Combine(TestFiles.NewFolder(), "familles");
            TestFiles.Rfa(sLib, "a.rfa");
            TestFiles.Rfa(sLib, "b.rfa");
            var bible = new Bible(sLib);
            bible.UpdateDbRecherche();
            Assert.Equal(2, bible.BdRecherche.Count);

            TestFiles.Rfa(sLib, "c.rfa");
            // The index holds 2 families, no more than 2, so it is rebuilt and picks up c: 3.
            bible.UpdateDbRecherche();
            Assert.Equal(3, bible.BdRecherche.Count);

            TestFiles.Rfa(sLib, "d.rfa");
            // It now holds 3, more than 2, so d is not added until a rebuild is forced.
            bible.UpdateDbRecherche();
            Assert.Equal(3, bible.BdRecherche.Count);
            bible.UpdateDbRecherche(true);
            Assert.Equal(4, bible.BdRecherche.Count);
        }
    }
}
