using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NormeBex.Tests
{
    /// <summary>
    /// Files that the tests make in a temporary folder. The browser looks for a family's sibling
    /// files by its lowercased path, so every name here is lowercase.
    /// </summary>
    static class TestFiles
    {
        public static string NewFolder()
        {
            string sPath = Path.Combine(Path.GetTempPath(), "normebex" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(sPath);
            return sPath;
        }

        public static byte[] Png(int width, int height)
        {
            using (var bitmap = new Bitmap(width, height))
            using (var ms = new MemoryStream())
            {
                bitmap.Save(ms, ImageFormat.Png);
                return ms.ToArray();
            }
        }

        /// <summary>
        /// An .rfa as the host writes it: an OLE compound file, with a "RevitPreview4.0" stream made
        /// of a header and a PNG when a preview is given.
        /// </summary>
        public static string Rfa(string sFolder, string sName, byte[] preview = null)
        {
            Directory.CreateDirectory(sFolder);
            string sPath = Path.Combine(sFolder, sName);
            using (var root = OpenMcdf.RootStorage.Create(sPath))
            {
                using (var stream = root.CreateStream("Contents"))
                {
                    stream.Write(new byte[] { 1, 2, 3 }, 0, 3);
                }
                if (preview != null)
                {
                    using (var stream = root.CreateStream("RevitPreview4.0"))
                    {
                        byte[] header = new byte[40];
                        stream.Write(header, 0, header.Length);
                        stream.Write(preview, 0, preview.Length);
                    }
                }
            }
            return sPath;
        }
    }
}
