/*
 * Stores per-family metadata as XML files through XmlSerializer. TagFamily pairs a family file
 * name with its tags. TagsFamily keeps a list of them, matched by that name without regard to
 * case: AddOrModify replaces an entry and GetListTags answers queries for one name or for "ALL".
 * FamilyDocumentation carries descriptive fields and compatibility flags for one family and
 * flattens them into a search string. The save methods show the error and return false on failure.
 * The load methods return null when the file is missing or cannot be read.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;


namespace NormeBex
{
    [Serializable]
    public class TagFamily
    {
   
        public string RFAName;
        public List<string> Tags;
        /// <summary>
        /// Parameterless constructor required by XmlSerializer; it leaves a non-null empty name and
        /// tag list.
        /// </summary>
        public TagFamily()
        {
            RFAName = string.Empty;
            Tags = new List<string>();
        }

        public TagFamily(string nomFichier,List<string> listTags)
        {
            RFAName = nomFichier;
            // The caller's list instance is stored as is, so later changes the caller makes to it
            // show up in this entry.
            Tags = listTags;
        }
    }
    [Serializable]
    public class TagsFamily
    {
        public List<TagFamily> listTags;

        public DateTime LastModification;
        

        public TagsFamily()
        {
            listTags = new List<TagFamily>();
        }

        /// <summary>
        /// Finds the first entry whose name matches when both are upper-cased, removes it and
        /// appends the new one. For example, adding "POMPE.RFA" when "Pompe.rfa" exists replaces it
        /// and moves it to the end of the list. A null RFAName on either side throws from ToUpper.
        /// </summary>
        public void AddOrModify(TagFamily oTagFamily)
        {
            TagFamily existant = null;
            foreach (TagFamily familydoc in listTags)
            {
                if (familydoc.RFAName.ToUpper() == oTagFamily.RFAName.ToUpper())
                {
                    existant = familydoc;
                    // Only the first match is removed, so duplicates already present in a loaded
                    // file stay.
                    break;
                }
            }

            if (existant != null)
            {
                listTags.Remove(existant);
            }

            listTags.Add(oTagFamily);
            // Stamped only here, so a freshly constructed TagsFamily keeps DateTime's default
            // value until its first change.
            LastModification = DateTime.Now;
        }
        /// <summary>
        /// Overwrites the file at sPathSave. On failure the error is shown and false is returned;
        /// the stream is closed either way.
        /// </summary>
        internal static bool Save(TagsFamily oDoc, string sPathSave)
        {
            try
            {
                using (FileStream fs = File.Open(sPathSave, FileMode.Create))
                {
                    System.Xml.Serialization.XmlSerializer xs = new System.Xml.Serialization.XmlSerializer(typeof(TagsFamily));
                    xs.Serialize(fs, oDoc);
                }
                return true;
            }
            catch (Exception e)
            {
                FiPublicMethode.AfficherErreur(e.Message);

                return false;
            }
        }

        internal static TagsFamily Load(string sPath)
        {
            TagsFamily oTagsFamily;

            if (File.Exists(sPath))

            {
                // Opening sits outside the try, so an error opening the file reaches the caller;
                // only deserialization errors are shown and turned into null.
                using (FileStream fs = File.OpenRead(sPath))
                {
                    try
                    {
                        System.Xml.Serialization.XmlSerializer xs = new System.Xml.Serialization.XmlSerializer(typeof(TagsFamily));

                        oTagsFamily = (TagsFamily)xs.Deserialize(fs);
                    }
                    catch (Exception e)
                    {
                        FiPublicMethode.AfficherErreur(e.Message);
                        oTagsFamily = null;
                    }
                }
            }
            else
            {
                return null;
            }
            return oTagsFamily;
        }

        internal List<string> GetListTags(string rfaNAME)
        {

            // The "ALL" check is exact and case-sensitive, unlike the name match below. It returns
            // a new list joining every entry's tags in list order, with duplicates kept.
            if (rfaNAME == "ALL")
            {
                List<string> res = new List<string>();
                foreach (TagFamily fam in listTags)
                {
                    res.AddRange(fam.Tags);
                }

                return res;
            }
            foreach (TagFamily fam in listTags)
            {
                if (fam.RFAName.ToUpper() == rfaNAME.ToUpper())
                    return fam.Tags;
            }
            // No entry has that name; callers must handle null here, unlike the empty list "ALL"
            // gives when there are no entries.
            return null;
        }
    }
    [Serializable]
    public class FamilyDocumentation
    {

        public string DisplayName;

        public string Version;
       
        public DateTime LastModification;

        public string Mark;

        public string Model;
        
        public string Reference;

        public string DocLinkWebSite;

        public string EditorName;
        public string EditorWebSite;

        public bool IsDralaliaDuctCompatible;
        public bool IsTthEauCompatible;
        public bool isSaniWinCompatible;
        public bool hasAssistant;
        public int idAssitant;

        public FamilyDocumentation()
        {
            DisplayName = string.Empty;
            Version = string.Empty;
            // Defaults to the construction time. XmlSerializer then overwrites it when the element
            // is present in the file.
            LastModification = DateTime.Now;
            Mark = string.Empty;
            Model = string.Empty;
            Reference = string.Empty;
            DocLinkWebSite = string.Empty;
            EditorName = string.Empty;
            EditorWebSite = string.Empty;
            IsDralaliaDuctCompatible = false;
            IsTthEauCompatible = false;
            isSaniWinCompatible = false;
            hasAssistant = false;
            idAssitant = 0;
        }

        public static bool SaveFamilyDocumentation(FamilyDocumentation oFamilyDoc, string sPathSave)
        {

            try
            {
                using (FileStream fs = System.IO.File.Open(sPathSave, FileMode.Create))
                {
                    System.Xml.Serialization.XmlSerializer xs = new System.Xml.Serialization.XmlSerializer(typeof(FamilyDocumentation));
                    xs.Serialize(fs, oFamilyDoc);
                }
                return true;
            }
            catch (Exception e)
            {
                FiPublicMethode.AfficherErreur(e.Message);

                return false;
            }
        }

        public static FamilyDocumentation LoadFamilyDocumentation(string sPath)
        {
            FamilyDocumentation oFamilyDocumentation;
            if (File.Exists(sPath))

            {
                // Unlike TagsFamily.Load, the file is opened inside the try, so open failures are
                // also shown, logged with the path and exception, and turned into null.
                try
                {
                    using (FileStream fs = System.IO.File.OpenRead(sPath))
                    {
                        System.Xml.Serialization.XmlSerializer xs = new System.Xml.Serialization.XmlSerializer(typeof(FamilyDocumentation));

                        oFamilyDocumentation = (FamilyDocumentation)xs.Deserialize(fs);
                    }
                }
                catch (Exception e)
                {
                    FiPublicMethode.AfficherErreur(e.Message);
                    Log.Message(sPath);
                    Log.Message(e);
                    oFamilyDocumentation = null;
                }
            }
            else
            {
                return null;
            }
            return oFamilyDocumentation;
        }

        /// <summary>
        /// Joins the non-empty text fields with single spaces, then adds a fixed keyword for each
        /// set flag. For example, DisplayName "Radiateur", Mark "X" and IsTthEauCompatible give
        /// "Radiateur X ttheau". With an empty DisplayName the result starts with a space, and with
        /// nothing set it is "".
        /// </summary>
        internal string GetChaineRecherce()
        {
            string res = "";
            if (!string.IsNullOrEmpty(DisplayName))
            {
                res = res + DisplayName;
            }

            if (!string.IsNullOrEmpty(Mark))
            {
                res = res + " "+ Mark;
            }

            if (!string.IsNullOrEmpty(Model))
            {
                res = res + " "+Model;
            }
            if (!string.IsNullOrEmpty(EditorName))
            {
                res = res + " " + EditorName ;
            }
            if (IsTthEauCompatible)
            {
                res = res + " ttheau" ;
            }
            if (IsDralaliaDuctCompatible)
            {
                res = res + " fisaduct";
            }
            if (isSaniWinCompatible)
            {
                res = res + " saniwin";
            }

            if (hasAssistant)
            {
                res = res + " assistant";
            }
            return res;
        }
    }
}
