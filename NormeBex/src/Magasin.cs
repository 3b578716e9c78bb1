/*
 * Magasin holds a folder path, a DirectoryInfo built from it and the folder name read from that
 * DirectoryInfo; only the constructor sets all three together.
 */
#region Namespaces

using System;
using System.IO;




#endregion
namespace NormeBex
{
    public class Magasin
    {
        private string m_sPath;
        private string m_Nom;
        private DirectoryInfo m_DirectoryInfo;

        #region accesseur

        public string SPath
        {
            get { return m_sPath; }
            // Each setter changes one field only, so a new SPath leaves DirectoryInfo and Nom on
            // the earlier folder.
            set { m_sPath = value; }
        }

        public string Nom
        {
            get { return m_Nom; }
            set { m_Nom = value; }
        }

        public DirectoryInfo DirectoryInfo
        {
            get { return m_DirectoryInfo; }
            set { m_DirectoryInfo = value; }
        }
        #endregion
        
        /// <summary>
        /// DirectoryInfo does not require the folder to exist, so a missing path still builds a
        /// Magasin.
        /// </summary>
        public Magasin(String sPath)
        {
            m_sPath = sPath;
            m_DirectoryInfo = new DirectoryInfo(m_sPath);
            // Name is the last path segment, e.g. "C:\Lib\Doors" gives "Doors".
            m_Nom = m_DirectoryInfo.Name;
        }
    }
}
