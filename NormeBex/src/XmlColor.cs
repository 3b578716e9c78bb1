using System.Drawing;
using System.Xml.Serialization;

namespace NormeBex
{
    /// <summary>
    /// Stands for a System.Drawing.Color in the favourites file, as its ARGB value.
    /// </summary>
    public class XmlColor
    {
        private Color m_couleur = Color.White;

        public XmlColor()
        {
        }

        public XmlColor(Color couleur)
        {
            m_couleur = couleur;
        }

        public static implicit operator Color(XmlColor xmlColor)
        {
            return xmlColor.m_couleur;
        }

        public static implicit operator XmlColor(Color couleur)
        {
            return new XmlColor(couleur);
        }

        [XmlAttribute]
        public int Argb
        {
            get { return m_couleur.ToArgb(); }
            set { m_couleur = Color.FromArgb(value); }
        }
    }
}
