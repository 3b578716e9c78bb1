using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.UI;
using NormeBex.Resources;

namespace NormeBex
{
    /// <summary>
    /// State and helpers shared by the browser and its editions: edition flags, the libraries ini,
    /// the user's preference and favourites files, messages and images.
    /// </summary>
    static class FiPublicMethode
    {
        private const string sNOMINI = "BiblioDralalia.ini";
        private const string sSECTIONBIBLIO = "BIBLIOTHEQUES";

        internal static bool isLiteVersion;
        internal static bool IsZalsarenRmep;
        internal static bool IsCustomVersion;
        internal static string sCUSTOMNAME;
        internal static string sCUSTOMETITLE;

        internal static Document DocumentActuel;
        internal static string NameTopNode = "[]";
        internal static string savedTagNoeud;
        internal static List<ElementId> _added_element_ids = new List<ElementId>();

        internal static string sPathRepertoireDll = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        internal static string sPathBiblioDralaliaIni = Path.Combine(sPathRepertoireDll, sNOMINI);
        private static string sPathRepertoireUser = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "DorteLor");
        internal static string sPathUserPreference = Path.Combine(sPathRepertoireUser, "UserPreference.xml");
        internal static string sPathUserFavoris = Path.Combine(sPathRepertoireUser, "Favoris.xml");

        /// <summary>
        /// Points the DLL folder, and the libraries ini beside it, at the folder of another DorteLor.dll.
        /// </summary>
        internal static void ReintialiseDefaultValues(string sPathDll)
        {
            sPathRepertoireDll = Path.GetDirectoryName(sPathDll);
            sPathBiblioDralaliaIni = Path.Combine(sPathRepertoireDll, sNOMINI);
        }

        #region bibliotheques

        /// <summary>
        /// The ini lists the libraries as NB=count, then PATHi and NAMEi from 1 to NB.
        /// </summary>
        private static List<KeyValuePair<string, string>> LireBibliotheques()
        {
            var inif = new WelrarioRvt.Utils.FiIniFile(sPathBiblioDralaliaIni);
            int.TryParse(inif.IniReadValue(sSECTIONBIBLIO, "NB"), out int nb);
            var res = new List<KeyValuePair<string, string>>();
            for (int i = 1; i <= nb; i++)
            {
                res.Add(new KeyValuePair<string, string>(inif.IniReadValue(sSECTIONBIBLIO, "PATH" + i), inif.IniReadValue(sSECTIONBIBLIO, "NAME" + i)));
            }
            return res;
        }

        private static void EcrireBibliotheques(List<KeyValuePair<string, string>> bibliotheques)
        {
            var inif = new WelrarioRvt.Utils.FiIniFile(sPathBiblioDralaliaIni);
            for (int i = 1; i <= bibliotheques.Count; i++)
            {
                inif.IniWriteValue(sSECTIONBIBLIO, "PATH" + i, bibliotheques[i - 1].Key);
                inif.IniWriteValue(sSECTIONBIBLIO, "NAME" + i, bibliotheques[i - 1].Value);
            }
            inif.IniWriteValue(sSECTIONBIBLIO, "NB", bibliotheques.Count.ToString());
        }

        /// <summary>
        /// Lists a library in the ini unless its path is listed already; then the user is told,
        /// unless silent.
        /// </summary>
        internal static void AddNewFamilyFolderToIni(string sPath, string sName, bool silent)
        {
            var bibliotheques = LireBibliotheques();
            if (bibliotheques.Any(b => string.Equals(b.Key, sPath, StringComparison.OrdinalIgnoreCase)))
            {
                if (!silent)
                {
                    AfficherAvertissement("La bibliothèque " + sPath + " est déjà dans la liste.");
                }
                return;
            }
            bibliotheques.Add(new KeyValuePair<string, string>(sPath, sName));
            EcrireBibliotheques(bibliotheques);
        }

        internal static void RemoveFamilyFolderFromIni(List<string> listPath)
        {
            var bibliotheques = LireBibliotheques();
            bibliotheques.RemoveAll(b => listPath.Contains(b.Key));
            EcrireBibliotheques(bibliotheques);
        }

        /// <summary>
        /// Every listed path when bAll is true; otherwise only those whose folder exists.
        /// </summary>
        internal static List<string> GetlistBibliotheque(bool bAll)
        {
            return LireBibliotheques().Select(b => b.Key).Where(p => bAll || Directory.Exists(p)).ToList();
        }

        /// <summary>
        /// True when the folder's files, and with bAllFolders those of all its sub-folders, can be listed.
        /// </summary>
        internal static bool CanReadAllfolders(string sPath, bool bAllFolders)
        {
            try
            {
                Directory.GetFiles(sPath, "*", bAllFolders ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly);
                return true;
            }
            catch (Exception ex)
            {
                Log.Message(ex, 0);
                return false;
            }
        }

        #endregion bibliotheques

        /// <summary>
        /// A family that is not an OLE compound file is taken as encrypted; a missing file is not.
        /// </summary>
        internal static bool IsEncrepted(string sPath)
        {
            if (!File.Exists(sPath)) return false;
            byte[] signature = { 0xD0, 0xCF, 0x11, 0xE0, 0xA1, 0xB1, 0x1A, 0xE1 };
            byte[] debut = new byte[signature.Length];
            using (FileStream fs = File.OpenRead(sPath))
            {
                fs.Read(debut, 0, debut.Length);
                return !debut.SequenceEqual(signature);
            }
        }

        /// <summary>
        /// The main product shows its DRALALIA ribbon tab.
        /// </summary>
        internal static bool IsDralaliaRMEPLance()
        {
            return WelrarioRvt.RvtFunctions.IsRibbonTabExist("DRALALIA");
        }

        internal static bool HasLicStore(ExternalCommandData cmdData, bool silent)
        {
            return HasLicStore(cmdData.Application.Application, silent);
        }

        internal static bool HasLicStore(Autodesk.Revit.ApplicationServices.Application app, bool silent)
        {
            return WelrarioRvt.Functions.hasLicenceLevel2(silent);
        }

        #region fichiers utilisateur

        internal static bool SaveUserPreference(UserPreference oUserPreference, string sPathSave)
        {
            return SaveXml(oUserPreference, sPathSave);
        }

        internal static UserPreference LoadUserPreference(string sPath)
        {
            return LoadXml<UserPreference>(sPath);
        }

        internal static bool SaveFavorisSerialize(FiFavoris oFiFavoris, string sPathSave)
        {
            return SaveXml(oFiFavoris, sPathSave);
        }

        internal static FiFavoris LoadFavoris(string sPath)
        {
            return LoadXml<FiFavoris>(sPath);
        }

        /// <summary>
        /// Same rule as TagsFamily.Save, and the folder is created when missing.
        /// </summary>
        private static bool SaveXml<T>(T oDoc, string sPathSave)
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(sPathSave));
                using (FileStream fs = File.Open(sPathSave, FileMode.Create))
                {
                    new System.Xml.Serialization.XmlSerializer(typeof(T)).Serialize(fs, oDoc);
                }
                return true;
            }
            catch (Exception e)
            {
                AfficherErreur(e.Message);
                return false;
            }
        }

        /// <summary>
        /// Null when the file is missing or cannot be read.
        /// </summary>
        private static T LoadXml<T>(string sPath) where T : class
        {
            if (!File.Exists(sPath)) return null;
            try
            {
                using (FileStream fs = File.OpenRead(sPath))
                {
                    return (T)new System.Xml.Serialization.XmlSerializer(typeof(T)).Deserialize(fs);
                }
            }
            catch (Exception e)
            {
                Log.Message(sPath);
                Log.Message(e);
                return null;
            }
        }

        /// <summary>
        /// Removes the folder, or the file, at that path.
        /// </summary>
        internal static void DeleteFolder(string sPath)
        {
            try
            {
                if (Directory.Exists(sPath)) Directory.Delete(sPath, true);
                else if (File.Exists(sPath)) File.Delete(sPath);
            }
            catch (Exception ex)
            {
                Log.Message(ex, 0);
            }
        }

        #endregion fichiers utilisateur

        internal static void AfficherErreur(string sMessage)
        {
            FiTaskDialog.ShowWithTitle(sMessage, "Erreur");
        }

        internal static void AfficherAvertissement(string sMessage)
        {
            FiTaskDialog.ShowWithTitle(sMessage, "Avertissement");
        }

        internal static System.Windows.Media.Brush BrushFromColor(System.Drawing.Color couleur)
        {
            return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(couleur.A, couleur.R, couleur.G, couleur.B));
        }

        internal static System.Drawing.Image GetImgNotFoundImage()
        {
            return ResImages.bmpNotFound64;
        }

        internal static System.Drawing.Image GetImgTagManyFamille()
        {
            return ResImages.tagMany;
        }

        /// <summary>
        /// Gathers the ids of the elements added while the handler is attached.
        /// </summary>
        internal static void OnDocumentChanged(object sender, DocumentChangedEventArgs e)
        {
            _added_element_ids.AddRange(e.GetAddedElementIds());
        }

        /// <summary>
        /// The duct that hosts the placed instance, else null.
        /// </summary>
        internal static Duct GetDuctHostingFamilySymbol(UIDocument uidoc, ElementId id)
        {
            var instance = uidoc.Document.GetElement(id) as FamilyInstance;
            return instance == null ? null : instance.Host as Duct;
        }
    }
}
