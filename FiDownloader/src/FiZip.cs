/*
 * Downloads a zip from a URL into the temp folder, unpacks it, and fills the main window's list
 * with the .rfa files it contains. The constructor derives both temp paths from the URL and makes
 * sure the shared logger in PublicValues exists. DownloadFile starts an asynchronous WebClient
 * download, and its progress and completion handlers drive the window. On completion the
 * downloaded file is checked, then ExtractAll unpacks it, unpacks any .zip found inside, and calls
 * UpdateListView. Every report goes through SetRapport, which writes to the console, the shared
 * log and the window's report box.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using Ionic.Zip;

namespace FiDownloader
{
    /// <summary>
    /// Téléchargement et extraction d'un fichier zip.
    /// </summary>
    class FiZip
    {
        #region memeber privé
        private Uri m_Url;
        private string m_sPathZipFile;
        private string m_sPathExtractFolder;
        private int m_progresseDownload;
        /// <summary>
        /// Window whose report box, progress bar, list view, image list and insert button this
        /// class updates directly.
        /// </summary>
        private MainWindow m_WindowsDownloder;
        /// <summary>
        /// One client per instance: DownloadFile and CancelDownload both act on this object.
        /// </summary>
        private WebClient wcClient = new WebClient();
        #endregion memeber privé

        #region Constructeur
        /// <summary>
        /// For a URL whose local path is /files/pack.zip, the download goes to
        /// %TEMP%\pack.zip.FiZip and the extraction goes to %TEMP%\pack.
        /// </summary>
        public FiZip(Uri url, MainWindow windowDownloader)
        {
            m_Url = url;
            m_WindowsDownloder = windowDownloader;
            string sFileName = GetFileNameFromURL(m_Url);
            string sFileNameWithoutExtension = GetFileNameFromURLWithoutExtnsion(m_Url);
            m_sPathZipFile = Path.Combine(Path.GetTempPath(), sFileName + ".FiZip");
            m_sPathExtractFolder = Path.Combine(Path.GetTempPath(), sFileNameWithoutExtension);
            // The logger is shared through PublicValues and created only once. SetRapport and the
            // handlers call it without a null check, so it must exist before any of them run.
            if (PublicValues.myFiLoger == null)
            {
                PublicValues.myFiLoger = new FiLog(PublicValues.sPathFiLog);
                PublicValues.myFiLoger.Message("******************************** Begin COMMAND FROM FIZIP *************");
            }
        }
        #endregion Constructeur

        public void DownloadFile()
        {
            SetRapport("Debut telechargement");
            using (wcClient)
            {
                // The cookie string held in PublicValues is sent with the request.
                wcClient.Headers.Add(HttpRequestHeader.Cookie, PublicValues.Uri_Cookie);
                wcClient.DownloadProgressChanged += new DownloadProgressChangedEventHandler(wc_DownloadProgressChanged);
                wcClient.DownloadFileCompleted += new AsyncCompletedEventHandler(wc_DownloadFileCompleted);
                // This returns at once and the result arrives through the completion handler. So
                // the report below is written when the download has only started, and "Fin
                // telechargement 1" marks the real end.
                wcClient.DownloadFileAsync(m_Url, m_sPathZipFile);
            }
            SetRapport("Fin telechargement 2");
        }

        private void SetRapport(string s)
        {
            Console.WriteLine("\n" + s);
            PublicValues.myFiLoger.Message(s);
            m_WindowsDownloder.txtRapport.AppendText("\n" + s);
        }

        public void CancelDownload()
        {
            wcClient.CancelAsync();
        }

        /// <summary>
        /// The checks run in order: error, cancellation, missing file, empty file. Any of them ends
        /// the flow before extraction. An error shows a message box (level 1) and then logs the
        /// full exception.
        /// </summary>
        private void wc_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                PublicValues.myFiLoger.Message("Une erreur est survenue ! Détail : " + e.Error.Message, 1);
                PublicValues.myFiLoger.Message(e.Error);
                return;
            }
            if (e.Cancelled)
            {
                PublicValues.myFiLoger.Message("Opération annulée !", 1);
                return;
            }
            SetRapport("Fin telechargement 1");
            PublicValues.myFiLoger.Message("telechargement terminée ok");
            m_WindowsDownloder.txtInfosPrincipal.Text = "Téléchargement terminé";
            if (!File.Exists(m_sPathZipFile))
            {
                SetRapport("Fichier non valide");
                PublicValues.myFiLoger.Message("Fichier non valide");
                return;
            }
            FileInfo fileInfo = new FileInfo(m_sPathZipFile);
            if (fileInfo.Length == 0)
            {
                SetRapport("Fichier non valide 0ko");
                PublicValues.myFiLoger.Message("Fichier non valide 0ko");
                return;
            }
            ExtractAll();
        }

        private void ExtractAll()
        {
            try
            {
                // The zip test is inside try, so a failure while reading the file shows the
                // exception instead of going on to extract.
                if (!ZipFile.IsZipFile(m_sPathZipFile))
                {
                    SetRapport("Fichier non valide Erreur 212 :" + m_sPathZipFile);
                    PublicValues.myFiLoger.Message("Erreur 212 : Le fichier téléchargé  n'est pas valide.", 1);
                    return;
                }
            }
            catch (Exception ex)
            {
                PublicValues.myFiLoger.Message(ex, 1);
                return;
            }
            SetRapport("Extraction en cours............." + m_sPathExtractFolder);
            using (ZipFile zip = ZipFile.Read(m_sPathZipFile))
            {
                foreach (ZipEntry entry in zip.Entries)
                {
                    // An entry whose resolved path falls outside the extraction folder is reported
                    // and skipped. Entries with an empty name pass the check but are never
                    // extracted.
                    string sPathEntry = Path.Combine(m_sPathExtractFolder, entry.FileName);
                    if (entry.FileName != "" && (!IsInsideFolder(sPathEntry, m_sPathExtractFolder) || !IsInsideFolder(Path.Combine(sPathEntry, entry.FileName), m_sPathExtractFolder)))
                    {
                        SetRapport("Entrée ignorée : " + entry.FileName);
                        PublicValues.myFiLoger.Message("Entrée ignorée : " + entry.FileName);
                        continue;
                    }
                    // Parent folders are created before each Extract call.
                    string sDirectory = Path.GetDirectoryName(sPathEntry);
                    if (!Directory.Exists(sDirectory))
                    {
                        Directory.CreateDirectory(sDirectory);
                    }
                    if (entry.FileName != "")
                    {
                        entry.Extract(m_sPathExtractFolder, ExtractExistingFileAction.OverwriteSilently);
                    }
                }
                // GetFiles is evaluated once, after the first pass, so only zips present at that
                // moment are unpacked. Each is extracted next to itself, and any zip it contains
                // stays packed.
                foreach (string sPathSubZip in Directory.GetFiles(m_sPathExtractFolder, "*.zip", SearchOption.AllDirectories))
                {
                    string sDirectory = Path.GetDirectoryName(sPathSubZip);
                    if (!Directory.Exists(sDirectory))
                    {
                        Directory.CreateDirectory(sDirectory);
                    }
                    using (ZipFile subZip = ZipFile.Read(sPathSubZip))
                    {
                        foreach (ZipEntry subEntry in subZip.Entries)
                        {
                            // The same containment check, made against the inner zip's own folder.
                            if (!IsInsideFolder(Path.Combine(sDirectory, subEntry.FileName), sDirectory))
                            {
                                SetRapport("Entrée ignorée : " + subEntry.FileName);
                                PublicValues.myFiLoger.Message("Entrée ignorée : " + subEntry.FileName);
                                continue;
                            }
                            subEntry.Extract(sDirectory, ExtractExistingFileAction.OverwriteSilently);
                        }
                    }
                }
                SetRapport("Extraction términé............." + m_sPathExtractFolder);
                // UpdateListView throws when no .rfa file was extracted. The exception is shown to
                // the user instead of propagating.
                try
                {
                    UpdateListView(m_sPathExtractFolder);
                }
                catch (Exception ex)
                {
                    PublicValues.myFiLoger.Message(ex, 1);
                }
            }
        }

        /// <summary>
        /// Both sides are made absolute, and the folder gets exactly one trailing separator before
        /// a case-insensitive prefix test. Example: folder C:\T\pack with entry ..\x.txt resolves
        /// to C:\T\x.txt, which does not start with C:\T\pack\, so it returns false. The separator
        /// also stops C:\T\pack2\a from matching.
        /// </summary>
        private static bool IsInsideFolder(string sPath, string sFolder)
        {
            string sFullFolder = Path.GetFullPath(sFolder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string sFullPath = Path.GetFullPath(sPath);
            return sFullPath.StartsWith(sFullFolder, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Throws when the folder is missing or holds no .rfa file at any depth. Otherwise it
        /// rebuilds the image list and the list view from scratch, one FamilyItem per file with its
        /// image keyed by display name. It then selects the first item and enables the insert
        /// button.
        /// </summary>
        private void UpdateListView(string sFodlerPath)
        {
            if (!Directory.Exists(m_sPathExtractFolder))
            {
                throw new Exception("Directory.Exists=false");
            }
            DirectoryInfo directoryInfo = new DirectoryInfo(sFodlerPath);
            FileInfo[] files = directoryInfo.GetFiles("*.rfa", SearchOption.AllDirectories);
            if (files == null || files.Count() == 0)
            {
                throw new Exception("Le fichier n'est pas valide, erreur 678dfg");
            }
            m_WindowsDownloder.imageListLargeFamille.Images.Clear();
            // BeginUpdate and EndUpdate bracket the bulk add, so the list redraws only once.
            m_WindowsDownloder.listView.BeginUpdate();
            m_WindowsDownloder.listView.Items.Clear();
            foreach (FileInfo file in files)
            {
                NormeBex.FamilyItem familyItem = new NormeBex.FamilyItem(file);
                m_WindowsDownloder.imageListLargeFamille.Images.Add(familyItem.DisplayName, familyItem.Image);
                m_WindowsDownloder.listView.Items.Add(familyItem);
            }
            m_WindowsDownloder.listView.EndUpdate();
            if (m_WindowsDownloder.listView.Items.Count > 0)
            {
                m_WindowsDownloder.listView.Focus();
                m_WindowsDownloder.listView.Items[0].Selected = true;
            }
            m_WindowsDownloder.txtInfosPrincipal.Text = "Sélectionner la famille à insérer :";
            m_WindowsDownloder.btInserer.IsEnabled = true;
        }

        private void wc_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            // Progress is reported twice, first as the bare percentage and then as a byte count,
            // and is copied to the progress bar.
            m_progresseDownload = e.ProgressPercentage;
            SetRapport(m_progresseDownload.ToString());
            SetRapport(e.ProgressPercentage + "% | " + e.BytesReceived + " bytes out of " + e.TotalBytesToReceive + " bytes downloaded.");
            m_WindowsDownloder.progressbarDownload.Value = m_progresseDownload;
        }

        /// <summary>
        /// Falls back to "random" plus a number from 1 to 9998 when the URL path has no file name,
        /// for example when it ends with a slash. The two helpers draw their numbers separately, so
        /// in that case the zip name and the folder name differ.
        /// </summary>
        private string GetFileNameFromURL(Uri uri)
        {
            string sFileName = Path.GetFileName(uri.LocalPath);
            if (string.IsNullOrEmpty(sFileName))
            {
                Random random = new Random();
                sFileName = "random" + random.Next(1, 9999);
            }
            return sFileName;
        }

        private string GetFileNameFromURLWithoutExtnsion(Uri uri)
        {
            // Same as GetFileNameFromURL but drops the extension: /files/pack.zip gives pack.
            string sFileName = Path.GetFileNameWithoutExtension(uri.LocalPath);
            if (string.IsNullOrEmpty(sFileName))
            {
                Random random = new Random();
                sFileName = "random" + random.Next(1, 9999);
            }
            return sFileName;
        }
    }
}
