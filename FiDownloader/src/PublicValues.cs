/*
 * Holds process-wide state: exit codes, temp-folder paths, the shared logger, and the URL and
 * cookie used for the download.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows;

namespace FiDownloader
{
    enum FiExitCode
    {
        ERREUR_NBR_ARGUMENT = 11,
        ERREUR_AUTRE = 19,
        ERREUR_ARGUMENT = 20,
        NORMAL_CLOSE = 0,
        NORMAL_OK = 100
    }

    class PublicValues
    {
        internal static FiLog myFiLoger;

        /// <summary>
        /// The temp folder plus the executable's name without its extension, so FiDownloader.exe
        /// logs to %TEMP%\FiDownloader.
        /// </summary>
        internal static string sPathFiLog = Path.Combine(Path.GetTempPath(), Path.GetFileNameWithoutExtension(Assembly.GetExecutingAssembly().Location));
        internal static string sPathResultFile = Path.Combine(Path.GetTempPath(), "firesultbimotheque");
        internal static string sPathCookieFile = Path.Combine(Path.GetTempPath(), "FiCookie");

        /// <summary>
        /// Shutdown asks WPF to close with the code, then Environment.Exit ends the process with
        /// that same code.
        /// </summary>
        internal static void ExitAppli(FiExitCode error)
        {
            Application.Current.Shutdown((int)error);
            Environment.Exit((int)error);

        }

        public static Uri Uri_Principal { get; internal set; }
        public static string Uri_Cookie { get; internal set; }
    }
}
