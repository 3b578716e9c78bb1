/*
 * Defines the favourites data that XmlSerializer writes and reads: FiFavoris holds a list of
 * FiTabItem, each with a name, a colour and a list of family item strings.
 */
using System;
using System.Collections.Generic;
using System.Windows;

using UIControls;
using System.Xml.Serialization;
using System.Drawing;


namespace NormeBex
{
    [Serializable]
    public class FiFavoris
    {

        public List<FiTabItem> listFiTabItem;

        public FiFavoris()
        {
            listFiTabItem = new List<FiTabItem>();
        }
    }
    [Serializable]
    public class FiTabItem
    {
        private Color m_couleur;
        private string m_name;
        private List<String> listeFamilyItems;

        /// <summary>
        /// The attribute makes XmlSerializer write and read this member as the XmlColor type rather
        /// than as Color.
        /// </summary>
        [XmlElement(Type = typeof(XmlColor))]
        public Color Couleur
        {
            get { return m_couleur; }
            set { m_couleur = value; }
        }

        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }
        public List<String> ListeFamilyItems
        {
            get { return listeFamilyItems; }
            set { listeFamilyItems = value; }
        }

        public FiTabItem(string stabname)
        {
            Name = stabname;
            listeFamilyItems = new List<string>();
            m_couleur = Color.White;
        }

        /// <summary>
        /// Parameterless constructor needed by XmlSerializer. It defaults to the name "Favoris" and
        /// to white, with an empty item list.
        /// </summary>
        public FiTabItem()
        {
            listeFamilyItems = new List<string>();
            m_couleur = Color.White;
            m_name = "Favoris";
        }
    }
   

}
