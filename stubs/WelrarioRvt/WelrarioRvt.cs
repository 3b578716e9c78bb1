// Stand-in for WelrarioRvt, the maker's Revit utilities. Its licence checks always refuse: no key
// is read and none is accepted. The ini file and the Revit helpers do their work for real.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace WelrarioRvt
{
    public static class Functions
    {
        /// <summary>Always refuses; unless silent, says so to the user.</summary>
        public static bool hasLicenceLevel2(bool silent)
        {
            if (!silent) TaskDialog.Show("Licence", "Aucune licence valide n'a été trouvée.");
            return false;
        }
    }

    public static class RvtFunctions
    {
        /// <summary>The culture of the host's interface language.</summary>
        public static CultureInfo GetLanguageInterfaceRevit(UIControlledApplication application, bool silent)
        {
            return new CultureInfo(application.ControlledApplication.Language == LanguageType.French ? "fr-FR" : "en-US");
        }

        /// <summary>True when a ribbon tab of that id is shown, ignoring case.</summary>
        public static bool IsRibbonTabExist(string idTab)
        {
            return Autodesk.Windows.ComponentManager.Ribbon.Tabs.Any(t => string.Equals(t.Id, idTab, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>The document's families, grouped by the name of their category.</summary>
        public static Dictionary<string, List<Family>> GetAllInsertedfamily(Document document)
        {
            return new FilteredElementCollector(document).OfClass(typeof(Family)).Cast<Family>()
                .GroupBy(f => f.FamilyCategory.Name).ToDictionary(g => g.Key, g => g.ToList());
        }
    }

    public class FiParameter
    {
        private readonly Parameter m_parameter;
        public FiParameter(Parameter parameter) { m_parameter = parameter; }
        public string ValueAsString { get { return m_parameter.AsValueString(); } }
    }
}

namespace WelrarioRvt.Utils
{
    /// <summary>The licence key pair: it always refuses.</summary>
    public class CDralalia
    {
        public CDralalia(string val1, string val2) { }
        public static string GetVal1() { return string.Empty; }
        public static string GetVal2() { return string.Empty; }
        public bool cDralaliaK() { return false; }
    }

    /// <summary>Reads and writes "key=value" lines under "[SECTION]" headers.</summary>
    public class FiIniFile
    {
        private readonly string m_path;
        public FiIniFile(string path) { m_path = path; }

        /// <summary>The value, or an empty string when the file, section or key is missing.</summary>
        public string IniReadValue(string section, string key)
        {
            List<string> lines = ReadLines();
            int i = FindKey(lines, section, key);
            return i < 0 ? string.Empty : lines[i].Substring(lines[i].IndexOf('=') + 1);
        }

        public void IniWriteValue(string section, string key, string value)
        {
            List<string> lines = ReadLines();
            int i = FindKey(lines, section, key);
            if (i >= 0)
            {
                lines[i] = key + "=" + value;
            }
            else
            {
                int s = lines.FindIndex(l => IsSection(l, section));
                if (s < 0)
                {
                    lines.Add("[" + section + "]");
                    s = lines.Count - 1;
                }
                int end = s + 1;
                while (end < lines.Count && !lines[end].TrimStart().StartsWith("[")) end++;
                lines.Insert(end, key + "=" + value);
            }
            File.WriteAllLines(m_path, lines);
        }

        private List<string> ReadLines()
        {
            return File.Exists(m_path) ? File.ReadAllLines(m_path).ToList() : new List<string>();
        }

        private static bool IsSection(string line, string section)
        {
            return string.Equals(line.Trim(), "[" + section + "]", StringComparison.OrdinalIgnoreCase);
        }

        private static int FindKey(List<string> lines, string section, string key)
        {
            bool inSection = false;
            for (int i = 0; i < lines.Count; i++)
            {
                string line = lines[i].Trim();
                if (line.StartsWith("[")) inSection = IsSection(line, section);
                else if (inSection && line.Contains("=") && string.Equals(line.Substring(0, line.IndexOf('=')).Trim(), key, StringComparison.OrdinalIgnoreCase)) return i;
            }
            return -1;
        }
    }
}
