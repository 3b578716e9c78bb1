using System;
using System.Drawing;
using System.IO;

namespace NormeBex
{
    /// <summary>
    /// An .rfa file read as the OLE compound file it is.
    /// </summary>
    class Storage
    {
        public Storage(string sPath)
        {
            byte[] preview = null;
            using (var root = OpenMcdf.RootStorage.OpenRead(sPath))
            {
                if (root.TryOpenStream("RevitPreview4.0", out OpenMcdf.CfbStream stream))
                {
                    using (stream)
                    using (var ms = new MemoryStream())
                    {
                        stream.CopyTo(ms);
                        preview = ms.ToArray();
                    }
                }
            }
            ThumbnailImage = new ThumbnailImage(preview);
        }

        public ThumbnailImage ThumbnailImage { get; }
    }

    /// <summary>
    /// The "RevitPreview4.0" stream: a header, then the preview as a PNG.
    /// </summary>
    class ThumbnailImage
    {
        private static readonly byte[] s_signaturePng = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };
        private readonly byte[] m_data;

        public ThumbnailImage(byte[] data)
        {
            m_data = data;
        }

        /// <summary>
        /// Null when the file keeps no preview.
        /// </summary>
        public Image GetPreviewAsImage()
        {
            if (m_data == null) return null;
            for (int i = 0; i + s_signaturePng.Length <= m_data.Length; i++)
            {
                int j = 0;
                while (j < s_signaturePng.Length && m_data[i + j] == s_signaturePng[j]) j++;
                if (j == s_signaturePng.Length)
                {
                    return Image.FromStream(new MemoryStream(m_data, i, m_data.Length - i));
                }
            }
            return null;
        }
    }
}
