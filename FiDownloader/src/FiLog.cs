using System;
using System.IO;
using System.Text;
using System.Windows.Forms;


namespace FiDownloader
{
    /// <summary>
    /// Cette classe est prévue pour faciliter la gestion des logs.
    /// </summary>
    class FiLog
    {
        #region memeber privé
        string sPathLogFIle;
        #endregion memeber privé

        #region Constructeur
        /// <summary>
        /// Constructeur principal.
        /// </summary>
        /// <param name="sPathLogFile"></param>
        public FiLog(string sPathLogFile)
        {
            this.sPathLogFIle = sPathLogFile;
        }

        /// <summary>
        /// Constructeur principal.
        /// </summary>
        /// <param name="repTemp"></param>
        /// <param name="sNameFile"></param>
        public FiLog(bool repTemp, string sNameFile)
        {
            // The file always goes in the temp folder, whatever repTemp holds.
            this.sPathLogFIle = Path.Combine(Path.GetTempPath(), sNameFile);
        }
        #endregion Constructeur

        /// <summary>
        /// Enregestrer un meessage dans le fichier de log.
        /// </summary>     
        /// <param name="message"></param>
        /// <param name="level">0 ou  1. Juste pour afficher le message et valider par ok</param>
        public void Message(string message, int level = 0)
        {
            // The id runs from 1 to 999 and only ties together the lines of one entry; it is not
            // unique across entries.
            string id = new Random().Next(1, 1000).ToString();
            string dateHeureTem = DateTime.Now.ToString();
            string messageAEnregistrer = String.Format("[{0}]{1}:Message={2}", id, dateHeureTem, message);
            System.Console.WriteLine(messageAEnregistrer);
            this.writeLogFil(messageAEnregistrer);
            // Any level above 0 shows a modal box that blocks the caller until it is dismissed.
            if (level > 0) { System.Windows.Forms.MessageBox.Show(message); }
        }
        /// <summary>
        /// Enregestrer un meessage dans le fichier de log.
        /// </summary>     
        /// <param name="ex"></param>
        /// <param name="level">0 ou  1. Juste pour afficher le message et valider par ok</param>
        public void Message(Exception ex, int level = 0)
        {
            string id = new Random().Next(1, 1000).ToString();
            string dateHeureTem = DateTime.Now.ToString();
            string messageAEnregistrer = String.Format("[{0}]{1}:Message={2}", id, dateHeureTem, ex.ToString());
            System.Console.WriteLine(ex.ToString());
            this.writeLogFil(messageAEnregistrer);
            if (level > 0) { System.Windows.Forms.MessageBox.Show(ex.Message); }
        }

        /// <summary>
        /// Effacer le contenent de fichier de log.
        /// </summary>        
        public void Vider()
        {
            // Opening without append truncates the file to zero length, and creates it if it is
            // missing.
            StreamWriter sw = new StreamWriter(sPathLogFIle, false, Encoding.UTF8);
            sw.Close();
        }
        /// <summary>
        /// Ecriture de message dans le fichier de log.
        /// </summary> 
        /// <param name="sMessage"></param>
        private void writeLogFil(string sMessage)
        {
            // Each message opens and closes the file, so nothing stays open between calls. If the
            // file cannot be opened, the constructor throws before the try, and only write errors
            // reach the message box.
            StreamWriter sw = new StreamWriter(sPathLogFIle, true, Encoding.UTF8);
            try
            {
                sw.WriteLine("-------------------------------------------------------------------------");
                sw.WriteLine(sMessage);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.ToString());
            }
            finally
            {
                sw.Close();
            }
        }

        #region Methode static
        /// <summary>
        /// The static helpers always write to Fisalog.log in the temp folder, not to the path used
        /// by PublicValues.myFiLoger.
        /// </summary>
        public static void StaticMessage(string message, int level = 0)
        {
            FiLog logFile = new FiLog(Path.Combine(Path.GetTempPath(), "Fisalog.log"));
            logFile.Message(message, level);
        }
        public static void StaticMessage(Exception ex, int level = 0)
        {
            FiLog logFile = new FiLog(Path.Combine(Path.GetTempPath(), "Fisalog.log"));
            logFile.Message(ex, level);
        }
        #endregion methode static
    }
}
