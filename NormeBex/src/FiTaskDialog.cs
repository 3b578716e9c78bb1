using UIRmep;

namespace NormeBex
{
    class FiTaskDialog
    {
        internal static void Show(string sMessage, string idLog = "", string titre = "Dralalia")
        {
            // In Zalsaren RMEP mode the caller's title is always replaced.
            if (FiPublicMethode.IsZalsarenRmep)
            {
                titre = "Zalsaren RMEP";
            }

            Autodesk.Revit.UI.TaskDialog taskDialog = new Autodesk.Revit.UI.TaskDialog(titre);

            if (!FiPublicMethode.IsZalsarenRmep)
            {
               
                    // The link footer appears only outside Zalsaren RMEP mode. The log id is
                    // appended after it, or shown alone otherwise.
                    taskDialog.FooterText = "<a href=\"http://support.vendor.example \">Dralalia</a>";
            }

            if (!string.IsNullOrEmpty(idLog))
            {
                taskDialog.FooterText += "   Log=" + idLog;
            }
            // Zalsaren RMEP mode uses the title as the main instruction; otherwise a fixed
            // instruction is used.
            taskDialog.MainInstruction = "DorteLor";
            if (FiPublicMethode.IsZalsarenRmep)
            {
                taskDialog.MainInstruction = titre;
            }
            // Stops Revit from adding its own prefix to the window title.
            taskDialog.TitleAutoPrefix = false;

            taskDialog.MainContent = sMessage;
            taskDialog.Show();



        }

        /// <summary>
        /// The window title is fixed and sTitle becomes the main instruction. The Zalsaren RMEP title
        /// swap does not happen here.
        /// </summary>
        internal static void ShowWithTitle(string sMessage, string sTitle)
        {

            Autodesk.Revit.UI.TaskDialog taskDialog = new Autodesk.Revit.UI.TaskDialog("DorteLor");

            if (!FiPublicMethode.IsZalsarenRmep)
            {
                taskDialog.FooterText = "<a href=\"http://support.vendor.example \">Dralalia</a>";

            }

            taskDialog.MainInstruction = sTitle;
            taskDialog.TitleAutoPrefix = false;

            taskDialog.MainContent = sMessage;
            taskDialog.Show();
        }
    }
}
