/*
 * Describes a family library folder (its name, its path and the path of a Tags.xml beside it) and
 * builds an in-memory search index that maps each valid .rfa file under the folder to a text of
 * search words. UpdateDbRecherche fills the index from the file name, an optional documentation
 * .xml next to each family, and the tags listed for that file in Tags.xml. The index is marked
 * XmlIgnore, so only name and paths are serialized, and the parameterless constructor leaves it
 * null; UpdateDbRecherche therefore needs the folder constructor or a BdRecherche assignment
 * first.
 */
using System;
using System.Windows;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Text;
using System.IO;


using NormeBex;

using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;

namespace NormeBex
{
    [Serializable()]
    public class Bible
    {
        public Bible()
        {
            m_Name = "";
            m_Path = "";
            m_PathTagsFIle = string.Empty;
        }
        public Bible(string sPathFolder)
        {
            m_Path = sPathFolder;
            var di = new DirectoryInfo(m_Path);
            // Tags.xml sits in the parent of the library folder: for "C:\Lib\Bible" the tags path
            // is "C:\Lib\Tags.xml" and the name is "Bible".
            m_PathTagsFIle = System.IO.Path.Combine(di.Parent.FullName, @"Tags.xml");
            m_Name = di.Name;
            m_BdRecherche = new Dictionary<string, string>();
        }

        string m_Name;
        string m_Path;
        string m_PathTagsFIle;
        [XmlIgnore]
        public Dictionary<string, string> m_BdRecherche;

        [XmlIgnore]
        public Dictionary<string, string> BdRecherche
        {
            get { return m_BdRecherche; }
            set { m_BdRecherche = value; }
        }
        public string PathTagsFIle
        {
            get { return m_PathTagsFIle; }
            set { m_PathTagsFIle = value; }
        }

        public string Name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        public string Path
        {
            get { return m_Path; }
            set { m_Path = value; }
        }

        internal string GetResume()
        {
            var resume = new StringBuilder();
            resume.AppendLine("Nom fichier bible " + m_Name);
            resume.AppendLine("Chemin repertoire bible " + m_Path);
            return resume.ToString();
        }

        internal void UpdateDbRecherche(bool forceUpdate = false)
        {
            // An index holding more than two entries counts as built and is reused unless
            // forceUpdate is true; with zero to two entries it is always rebuilt.
            if (!forceUpdate && m_BdRecherche.Count > 2)
                return;
            m_BdRecherche.Clear();
            var tgsFile = TagsFamily.Load(m_PathTagsFIle);
            try
            {
                // Any exception while scanning is only logged, so entries added before the failure
                // stay in the index.
                var afilepaths = System.IO.Directory.GetFiles(m_Path, "*.rfa", System.IO.SearchOption.AllDirectories);
                foreach (var item in afilepaths)
                {
                    if (FamilyItem.isValideFamille(new FileInfo(item)))
                    {
                        // The documentation file is expected beside the family, with the same name
                        // and an .xml extension.
                        var itemfilePath = item.ToLowerInvariant().Replace(".rfa", ".xml");
                        var critere = System.IO.Path.GetFileNameWithoutExtension(item);
                        var doc = FamilyDocumentation.LoadFamilyDocumentation(itemfilePath);
                        if (doc != null)
                        {
                            critere += " " + doc.GetChaineRecherce();
                        }
                        if (tgsFile != null)
                        {
                            var fi = new FileInfo(item);

                            // Tags are looked up by file name alone, so same-named families in
                            // different subfolders get the same tags.
                            var tgs = tgsFile.GetListTags(fi.Name);
                            if (tgs != null)
                            {
                                foreach (var tag in tgs)
                                {
                                    critere += " " + tag;
                                }
                            }
                        }
                        m_BdRecherche.Add(item, critere);

                    }
                }
            }
            catch (Exception ex)
            {
                Log.Message(ex);
            }


        }

        internal bool hasTagsFile()
        {
            if (System.IO.File.Exists(m_PathTagsFIle))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
