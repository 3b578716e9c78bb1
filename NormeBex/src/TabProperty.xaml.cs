/*
 * A WPF dialog that lets the user pick a colour and confirm with OK. The chosen colour lives in
 * Couleur and is shown as a swatch in the Windows Forms panel MyPanelColor. The colour button and
 * a click on the swatch both open the same full colour picker, starting from the current colour.
 * Only an accepted choice is written back, through the Couleur setter.
 */
using System;
using System.Windows;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI.Selection;
using System.Windows.Forms;
using System.Drawing;
using ComboBox = System.Windows.Controls.ComboBox;
using MessageBox = System.Windows.MessageBox;
using Button = System.Windows.Controls.Button;

namespace NormeBex
{
    /// <summary>
    /// Logique d'interaction pour TabProperty.xaml
    /// </summary>
    public partial class TabProperty : Window
    {
        /// <summary>
        /// Backing field for Couleur; until something assigns it, it holds the default Color.Empty.
        /// </summary>
        private Color _Couleur;

        public TabProperty()
        {
            this.InitializeComponent();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the window and makes ShowDialog return true.
            DialogResult = true;
        }

        private void btchoixcouleur_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.ColorDialog colorDialog = new System.Windows.Forms.ColorDialog();
            colorDialog.FullOpen = true;
            // Starting the picker from the current colour means cancelling leaves Couleur
            // unchanged.
            colorDialog.Color = this.Couleur;
            if (colorDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                this.Couleur = colorDialog.Color;
            }
        }

        public Color Couleur
        {
            get{return _Couleur;}
            // The setter also sets the swatch background, so assigning Couleur is what keeps the
            // panel in step.
            set{_Couleur = value;MyPanelColor.BackColor=_Couleur;}
        }

        private void MyPanelColor_Click(object sender, EventArgs e)
        {
            // Same picker as the colour button, so clicking the swatch itself also changes the
            // colour.
            System.Windows.Forms.ColorDialog colorDialog = new System.Windows.Forms.ColorDialog();
            colorDialog.FullOpen = true;
            colorDialog.Color = this.Couleur;
            if (colorDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                this.Couleur = colorDialog.Color;
            }
        }

        private void MyPanelColor_Paint(object sender, PaintEventArgs e)
        {
            // A one-pixel black border keeps a white or pale swatch visible against the window.
            ControlPaint.DrawBorder(e.Graphics, MyPanelColor.ClientRectangle, Color.Black, ButtonBorderStyle.Solid);
        }

        private void MyPanelColor_Resize(object sender, EventArgs e)
        {

        }
    }
}
