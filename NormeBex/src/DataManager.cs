/*
 * Loads each immediate subfolder of a Bible's folder as a Magasin, keeps them sorted by Nom, and
 * holds the Magasin chosen through SetCurrentMagasin. The current Magasin stays null until
 * SetCurrentMagasin is called.
 */
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.IO;


using NormeBex;

using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;

namespace NormeBex
{
    public class DataManager
    {
        public Bible Bible { get { return m_bibleFF; } }

        Bible m_bibleFF;
        List<Magasin> m_Magasins;
        Magasin m_currenMagasin;
        public Magasin CurrenMagasin
        {
            get { return m_currenMagasin; }
        }
        internal List<Magasin> Magasins
        {
            get { return m_Magasins; }
        }

        public DataManager(Bible bibleFF)
        {
            m_bibleFF = bibleFF;
            m_Magasins = new List<Magasin>();

            var dossiers = System.IO.Directory.GetDirectories(m_bibleFF.Path);

            foreach (var dossier in dossiers)
            {
                var magasin = new Magasin(dossier);
                m_Magasins.Add(magasin);
            }
            // Sorting happens only here, so magasins added later through AddMagasin go at the end
            // of the list.
            m_Magasins = m_Magasins.OrderBy(X => X.Nom).ToList();

        }

        public void AddMagasin(string nom)
        {
            // The constructor passes full folder paths to Magasin, while this passes whatever name
            // the caller gives.
            m_Magasins.Add(new Magasin(nom));
        }



        public void SetCurrentMagasin(Magasin magasin)
        {
            m_currenMagasin = magasin;
        }
    }
}
