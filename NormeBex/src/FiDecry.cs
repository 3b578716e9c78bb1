/*
 * Asks a native library to open a family file and give back a destination path. FiDecry keeps the
 * source path and passes it to DralaliaDecry64. That class hands source and destination buffers to
 * the imported DralaliaFileOpen and returns whatever text the library wrote into the destination.
 * FiDecry.Close deletes the folder at the path it is given. DralaliaDecry32 has the same shape
 * against a differently named library.
 */
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Runtime.InteropServices;


namespace NormeBex
{
    class FiDecry
    {
        private string _sPathFamille;

        public FiDecry(string _sPathFamille)
        {

            this._sPathFamille = _sPathFamille;
        }

        public string Open()
        {
            // A new native wrapper is built on each call, so every Open works on fresh buffers.
            DralaliaDecry64 decry = new DralaliaDecry64(_sPathFamille);
            return decry.Open();
        }
        
        public void Close(string pathAfterDecryp)
        {
            // supprimer le dossier temporaire.
            FiPublicMethode.DeleteFolder(pathAfterDecryp);
        }
    }

    class DralaliaDecry32
    {
        [DllImport("FISARMepFct.dll")]
        static extern int DralaliaFileOpen(StringBuilder sFileSource, StringBuilder sFileDes);

        [DllImport("FISARMepFct.dll")]
        static extern int DralaliaFileClose(StringBuilder sFileDes);

        /// <summary>
        /// The native call writes the destination path into this buffer; under P/Invoke
        /// marshalling, its 500-character capacity is the room the call gets.
        /// </summary>
        StringBuilder _cheminDest = new StringBuilder(500);
        StringBuilder _cheminSource = new StringBuilder(500);

        public DralaliaDecry32(string cheminSource)
        {
            _cheminSource.Append(cheminSource);
        }

        public string Open()
        {
            // A result below 1 only shows a message; the destination text is still returned,
            // possibly empty.
            if (DralaliaFileOpen(_cheminSource, _cheminDest) < 1)
            { MessageBox.Show("Impossible de lire le fichier " + _cheminSource); }

            return _cheminDest.ToString();


        }

        public void Close(string chemin)
        {
            StringBuilder sPath2 = new StringBuilder(500);
            sPath2.Append(chemin);
            DralaliaFileClose(sPath2);
        }

    }

    class DralaliaDecry64
    {
        [DllImport("FISARMepFct64.dll")]
        static extern int DralaliaFileOpen(StringBuilder sFileSource, StringBuilder sFileDes);

        [DllImport("FISARMepFct64.dll")]
        static extern int DralaliaFileClose(StringBuilder sFileDes);

        StringBuilder _cheminDest = new StringBuilder(500);
        StringBuilder _cheminSource = new StringBuilder(500);

        public DralaliaDecry64(string cheminSource)
        {
            _cheminSource.Append(cheminSource);
        }

        public string Open()
        {
            // The int result is widened to long only so that it can be shown in the error text.
            long flagOpen = DralaliaFileOpen(_cheminSource, _cheminDest);
            if (flagOpen < 1)
            { MessageBox.Show("Erreur"+flagOpen.ToString()+" Impossible de lire le fichier " + _cheminSource); }

            return _cheminDest.ToString();
        }

        public void Close(string chemin)
        {
            StringBuilder sPath2 = new StringBuilder(500);
            sPath2.Append(chemin);
            DralaliaFileClose(sPath2);
        }
    }
}
