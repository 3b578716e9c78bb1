/*
 * Appends timestamped lines to a log file in the user's temp folder and also writes them to the
 * console. Each call tags its line with a random id from 1 to 999. A level above 0 also shows a
 * task dialog with that id, so that a report can be matched to the log line. writeLogFil opens the
 * file in append mode for every line, writes a separator, and closes it in finally.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;


namespace NormeBex
{
    
    class Log
    {

        /// <summary>
        /// Fixed prefix plus the version string from FiPublicSpecificVersionRevit, so each version
        /// writes its own file.
        /// </summary>
        public static string sPathErrLogs = Path.Combine(Path.GetTempPath(), "DorteLor20" +UIRmep.FiPublicSpecificVersionRevit.sRevitVersion4NormeBex + ".log");
        public static void Message(string message, int level = 0)
        {
            // A new Random is created on each call; ids are not unique and can repeat across
            // calls.
            var rd = new Random();
            string id = (rd.Next(1, 1000)).ToString();
            string time = DateTime.Now.ToString();

            string line =  string.Format("[{0}]{1}:Message={2}", id, time, message);
            System.Console.WriteLine(line);
            writeLogFil(line);

            

            if (level > 0)
            {
                FiTaskDialog.Show(message, id);
                
            }
        }

        public static void Message (System.Exception ex, int level = 0)
        {
            Random rd = new Random();
            string id = (rd.Next(1, 1000)).ToString();
            string time = DateTime.Now.ToString();

            // The file gets the full exception text with its stack trace, while the dialog below
            // shows only ex.Message.
            string line = string.Format("[{0}]{1}:Message={2}", id, time, ex.ToString()); ;
            System.Console.WriteLine(ex.ToString());
            writeLogFil(line);

            if (level > 0 )
            {
                FiTaskDialog.Show(ex.Message, id);
            }

        }

        public static  void writeLogFil(string sMessage)
        {
            StreamWriter LogFile = new StreamWriter(sPathErrLogs, true, Encoding.UTF8);
            try
            {


                LogFile.WriteLine("-------------------------------------------------------------------------");
                


                LogFile.WriteLine(sMessage);


                return;

            }
            catch (Exception e)
            {

                // Write failures are shown in a message box instead of being passed to the caller.
                MessageBox.Show(e.ToString());
            }
            finally
            {
                LogFile.Close();
            }
        }

    }
}
