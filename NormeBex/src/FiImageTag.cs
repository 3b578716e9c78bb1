/*
 * Composites a logo onto an image on a fixed 250×250 bitmap. Both overloads stretch the whole
 * source image to fill the bitmap with bicubic resampling, then draw the logo at its own size over
 * it. The first places the logo 50 pixels in from the right and bottom edges; the second places it
 * at the given coordinates.
 */
using System;
using System.Drawing;
using System.Windows;

namespace NormeBex
{
    class FiImageTag
    {
        Image _logo;
        Image _image;
        const int width = 250;
        const int height = 250;
        public FiImageTag(Image logo, Image image)
        {
            this._logo = logo;
            this._image = image;

        }

        public Image DupliquerLesImages()
        {
            // The returned bitmap is new and belongs to the caller; only the Graphics object is
            // disposed here.
            Bitmap oBitmap = new Bitmap(width, height);

            Graphics oGraphics = Graphics.FromImage(oBitmap);
            oGraphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
            oGraphics.DrawImage(_image, new Rectangle(0, 0, width, height), new Rectangle(0, 0, _image.Width, _image.Height), GraphicsUnit.Pixel);
            // The logo's top-left corner lands at (200, 200), so the bitmap edge clips any logo
            // wider or taller than 50 pixels.
            oGraphics.DrawImage(_logo, oBitmap.Width - 50, oBitmap.Height - 50);
            // Save only records the Graphics state; the Graphics object is disposed after it.
            oGraphics.Save();
            oGraphics.Dispose();
            return oBitmap;

        }

        /// <summary>
        /// iWidth and iHeight only set where the logo's top-left corner goes; the output stays
        /// 250×250.
        /// </summary>
        public Image DupliquerLesImages(int iWidth, int iHeight)
        {
            Bitmap oBitmap = new Bitmap(width, height);


            Graphics oGraphics = Graphics.FromImage(oBitmap);
            oGraphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
            oGraphics.DrawImage(_image, new Rectangle(0, 0, width, height), new Rectangle(0, 0, _image.Width, _image.Height), GraphicsUnit.Pixel);
            oGraphics.DrawImage(_logo, iWidth, iHeight);
            oGraphics.Save();
            oGraphics.Dispose();
            return oBitmap;

        }
    }
}
