/*
 * Wraps one .rfa family file as a list-view row and loads it into a Revit document for placement.
 * The constructor derives sibling paths by swapping the extension for .bmp, .xml and .txt, reads
 * the .xml for a display name, then fills the row text, a subitem and the tooltip before building
 * the preview image. The preview comes from the .bmp when it exists, otherwise from the thumbnail
 * stored in the family file, which is decrypted to a temporary file first when FiPublicMethode
 * reports it encrypted. A .txt sibling marks a multi-type family and tags the image. LoadFamily or
 * LoadFamilyManySymbol must fill Family and FamilySymbol before SetFamily or SetFamilyMethode2 can
 * place an instance.
 */
#region Namespaces
using System;
using System.IO;
using System.Linq;
using System.Drawing;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Windows.Forms;
using System.Collections.Generic;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.DB.Mechanical;
using NormeBex.Resources;
#endregion

namespace NormeBex
{
    public class FamilyItem : ListViewItem
    {
        /// <summary>
        /// Source family file; every derived path and the tooltip come from it.
        /// </summary>
        private FileInfo m_fileinfo;

        /// <summary>
        /// Path of the sibling .bmp; when that file exists it takes the place of the thumbnail
        /// stored in the family.
        /// </summary>
        private string m_ExterneImage;
        /// <summary>
        /// Path of the sibling .txt; its existence alone marks the family as having several types,
        /// and the path is handed to the type chooser dialog.
        /// </summary>
        private string m_Txt;
        /// <summary>
        /// Path of the sibling .xml read by GetDocumentation for the display name.
        /// </summary>
        private string m_sPathDocumentation;
        private FamilyDocumentation m_FamilyDocumentation;
        private string m_NameWithoutExtension;
        private FamilySymbol m_FamilySymbol;
        private Family m_Family;
        /// <summary>
        /// Starts as the file name without extension and is replaced by the documentation's
        /// DisplayName when that is not empty.
        /// </summary>
        private string m_Displayname;
        private System.Drawing.Image m_image;

        #region accesseur
        public string SPathDocumentation
        {
            get { return m_sPathDocumentation; }
            set { m_sPathDocumentation = value; }
        }

        public FamilyDocumentation FamilyDocumentation
        {
            get { return m_FamilyDocumentation; }
            set { m_FamilyDocumentation = value; }
        }

        public string Txt
        {
            get { return m_Txt; }
        }

        public string NameWithoutExtension
        {
            get { return m_NameWithoutExtension; }
        }

        public FamilySymbol FamilySymbol
        {
            get { return m_FamilySymbol; }
            set { m_FamilySymbol = value; }   
        }


        public Family Family
        {
            get { return m_Family; }
            set { m_Family = value; }  
        }

        public string DisplayName
        {
            get { return m_Displayname; }
        }

      

        public System.Drawing.Image Image
        {
            get { return m_image; }
        }
        #endregion

        /// <summary>
        /// The base constructor sets both the text and the image key to the file name; both are
        /// overwritten below with the display name.
        /// </summary>
        public FamilyItem(FileInfo famItem) : base(famItem.Name, famItem.Name)
        {
            m_fileinfo = famItem;
            Name = m_fileinfo.Name;


            // The full path is lowercased before Replace so the extension matches whatever its
            // case, e.g. "C:\Lib\Door.RFA" gives "c:\lib\door.bmp"; the three derived paths are
            // therefore all lowercase.
            m_ExterneImage = m_fileinfo.FullName.ToLowerInvariant().Replace(".rfa", ".bmp");
            m_sPathDocumentation = m_fileinfo.FullName.ToLowerInvariant().Replace(".rfa", ".xml");
            m_Txt = m_fileinfo.FullName.ToLowerInvariant().Replace(".rfa", ".txt");
            // Keeps the file's original case, unlike the derived paths; LoadFamily compares it
            // with family names in the document.
            m_NameWithoutExtension = Path.GetFileNameWithoutExtension(m_fileinfo.FullName);

            // For "Door.rfa" the extension ".rfa" is removed, giving "Door".
            m_Displayname = m_fileinfo.Name.Replace(m_fileinfo.Extension, "");

            // GetDocumentation returns an empty FamilyDocumentation when the .xml is missing, so
            // the display name then stays the file name.
            m_FamilyDocumentation = GetDocumentation();
            if (m_FamilyDocumentation != null && !string.IsNullOrEmpty(m_FamilyDocumentation.DisplayName))
            {
                m_Displayname = m_FamilyDocumentation.DisplayName;
            }

            // Add the sub items to the column.
            this.Text = m_Displayname;
            // The list's image list must hold the preview under this same display-name key for the
            // row to show it.
            ImageKey = m_Displayname;
            // The subitem is the text "True" or "False" depending on whether the .txt sibling
            // exists.
            this.SubItems.Add(HasManySymbole().ToString());
            ToolTipText = getToolTip();
            // Built last because TagImage reads m_Txt, which is set above.
            m_image = GetImage();
        }


        /// <summary>
        /// Missing .xml gives a default object rather than null, so callers can read it without a
        /// file check.
        /// </summary>
        private FamilyDocumentation GetDocumentation()
        {
            if (!File.Exists(m_sPathDocumentation))
                return new FamilyDocumentation();
            return FamilyDocumentation.LoadFamilyDocumentation(m_sPathDocumentation);

        }

        #region methodes

        /// <summary>
        /// obtien l'image 
        /// tag l'image si il y a plus d'un type de la famille
        /// </summary>
        /// <returns></returns>
        public System.Drawing.Image GetImage()
        {
            // This lowercased path is used for both the encryption test and the thumbnail read.
            string sPathFamille = m_fileinfo.FullName.ToLowerInvariant();
            Image img_returned = null;
            //'*********************chargement de l'image***********************
            if (File.Exists(m_ExterneImage))
            {
                try
                {
                    // Image.FromStream needs its stream for the life of the image, so the image
                    // is copied before the stream is disposed.
                    using (FileStream stream = new FileStream(m_ExterneImage, FileMode.Open, FileAccess.Read))
                    using (Image image = Image.FromStream(stream))
                        img_returned = new Bitmap(image);
                }
                catch (Exception ex)
                {
                    Log.Message(ex, 0);
                    FiPublicMethode.AfficherErreur(ex.ToString() + "\r\n" + m_ExterneImage);
                    // A .bmp that fails to load gives the placeholder.
                    img_returned = FiPublicMethode.GetImgNotFoundImage();
                }

                // An external .bmp is tagged the same way as an embedded thumbnail, and the method
                // returns here without reading the family file.
                img_returned = TagImage(img_returned);

                return img_returned;
            }
            // An encrypted family is decrypted to a temporary file, whose stored thumbnail is read
            // before the temporary file is closed.
            if (FiPublicMethode.IsEncrepted(sPathFamille))
            {
                try
                {
                    FiDecry myDecry = new FiDecry(sPathFamille);

                    string tempFile = myDecry.Open();
                    Storage mystore = new Storage(tempFile);
                    img_returned = mystore.ThumbnailImage.GetPreviewAsImage();
                    myDecry.Close(tempFile);
                }
                catch (Exception ex)
                {
                    FiPublicMethode.AfficherErreur(ex.ToString() + "\r\n" + sPathFamille);
                }
            }
            else
            {
                try
                {
                    Storage mystore = new Storage(sPathFamille);
                    img_returned = mystore.ThumbnailImage.GetPreviewAsImage();
                }
                catch (Exception ex)
                {
                    FiPublicMethode.AfficherErreur(ex.ToString() + "\r\n" + sPathFamille);
                }
            }

            // A null result from a failed read, or an image narrower than 10 pixels, is replaced
            // by the placeholder image.
            if (img_returned is null || img_returned.Width < 10)
            {
                try
                {
                    img_returned = FiPublicMethode.GetImgNotFoundImage();
                }
                catch (Exception ex)
                {
                    Log.Message(ex, 0);
                    FiPublicMethode.AfficherErreur(ex.ToString());
                }
            }

            // Runs even when the placeholder is used, so a multi-type family always gets the tag
            // on whatever image it has.
            img_returned = TagImage(img_returned);

            return img_returned;

        }

        /// <summary>
        /// Tag l'image si la famille a plusieurs symboles
        /// </summary>
        /// <param name="myImage"></param>
        /// <returns></returns>
        private Image TagImage(Image myImage)
        {
            // A null image passes through, which happens only when the placeholder itself failed
            // to load.
            if ((myImage is null)) return myImage;
            if (!(HasManySymbole())) return myImage;
            Image img_returned = myImage;

            try
            {
                // FiImageTag combines the multi-type tag image with the preview; on failure the
                // message is shown and the untagged preview is returned.
                FiImageTag imageTag = new FiImageTag(FiPublicMethode.GetImgTagManyFamille(), img_returned);
                img_returned = imageTag.DupliquerLesImages();
                return img_returned;
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
                return img_returned;
            }
        }

        private string getToolTip()
        {
            return fileInfo.FullName;
        }

        /// <summary>
        /// renvoi vrai si on a un fichier de famille avec plusieurs type
        /// </summary>
        /// <returns></returns>
        private bool HasManySymbole()
        {
            // Only the existence of the .txt counts; its content is read later by
            // WindowChoiceType.
            if (File.Exists(m_Txt)) return true;
            return false;
        }

        private string HasDocumentation()
        {
            if (File.Exists(m_sPathDocumentation)) return "Oui";
            return "Non";
        }

        private string HasImageExterne()
        {
            if (File.Exists(m_ExterneImage)) return "Oui";
            return "Non";
        }

        #endregion

        #region accesseur

        public FileInfo fileInfo
        {
            get { return m_fileinfo; }
        }
        #endregion


        /// <summary>
        /// methode statique verifie le fichier est une famille et ne contient pas .00 dans le nom
        /// </summary>
        /// <param name="oneFile"></param>
        /// <returns></returns>
        internal static bool isValideFamille(FileInfo oneFile)
        {
            // Rejects missing files, non-.rfa extensions (compared uppercased, so "door.Rfa"
            // passes), and names containing ".00" such as "Door.0001.rfa".
            if (!oneFile.Exists) return false;
            if (!(oneFile.Extension.ToUpper() == ".RFA")) return false;
            if (oneFile.Name.Contains(".00")) return false;
            return true;
        }

        /// <summary>
        /// essai de charger une famille avec plusieurs family symbole. renvoi un booléen, va verifier si on a le txt
        /// si pas return false
        /// </summary>
        /// <param name="document"></param>
        /// <param name="annuler">permet de savoir si l'utilisateur a annuler la procedure ?</param>
        /// <returns></returns>
        internal bool LoadFamilyManySymbol(Document document, out bool annuler)
        {
            // annuler becomes true only when the type dialog is not confirmed; a failed load
            // leaves it false.
            annuler = false;
            WindowChoiceType awc = new WindowChoiceType(m_Txt);
            // ShowDialog returns a nullable bool; true goes on to load the chosen type, anything
            // else cancels.
            if (awc.ShowDialog().Value)
            {
                FamilySymbol typ = null;
                // When the user asks for the whole family, LoadFamily runs first with its own
                // transaction, which must be finished before the one below starts.
                if (awc.LoadAllFamily)
                {
                    if (!LoadFamily(document)) FiPublicMethode.AfficherErreur("Erreur inconnu 15697b");
                }
                // The transaction is rolled back on any exception, including errors while reading
                // the decrypted temporary file.
                Transaction trans = new Transaction(document, "Charger Famille Many Symbol");
                try
                {
                    trans.Start();
                    if (FiPublicMethode.IsEncrepted(fileInfo.FullName))
                    {
                        try
                        {
                            FiDecry myDecry = new FiDecry(fileInfo.FullName);

                            string tempFile = myDecry.Open();
                            // Only the type named awc.SelectedSymbole is loaded from the temporary
                            // copy; typ receives it.
                            document.LoadFamilySymbol(tempFile, awc.SelectedSymbole, new FiFamilyOptionAlwaysLoad(), out typ);
                            myDecry.Close(tempFile);
                        }
                        catch (Exception ex)
                        {
                            trans.RollBack();
                            System.Windows.Forms.MessageBox.Show(ex.Message);
                            return false;
                        }
                    }
                    else
                    {
                        document.LoadFamilySymbol(this.fileInfo.FullName, awc.SelectedSymbole, new FiFamilyOptionAlwaysLoad(), out typ);
                    }
                    // The transaction is committed before typ is checked, so a load that returned
                    // no type still commits and the method returns false.
                    trans.Commit();
                    m_FamilySymbol = typ;
                    if (m_FamilySymbol is null) return false;
                    return true;
                }
                catch (Exception ex)
                {
                    System.Windows.Forms.MessageBox.Show(ex.Message);
                    trans.RollBack();
                    return false;
                }
            }
            // Reached only when the dialog is not confirmed.
            annuler = true;
            return false;

        }

        /// <summary>
        /// charge la famille
        /// </summary>
        /// <param name="document"></param>
        /// <returns></returns>
        internal bool LoadFamily(Document document)
        {
            // Loads the whole family in its own transaction, then stores the Family and its first
            // type for placement.
            Transaction trans = new Transaction(document, "Charger Famille");
            FamilySymbol typ = null;
            Family fm = null;
            try
            {
                trans.Start();
                if (FiPublicMethode.IsEncrepted(fileInfo.FullName))
                {
                    try
                    {
                        FiDecry myDecry = new FiDecry(fileInfo.FullName);

                        string tempFile = myDecry.Open();
                        // Errors on a protected file are shown, then roll back and return false.
                        document.LoadFamily(tempFile, new FiFamilyOption(), out fm);
                        myDecry.Close(tempFile);
                    }
                    catch (Exception ex)
                    {
                        FiPublicMethode.AfficherErreur(ex.Message);
                        trans.RollBack();
                        return false;
                    }
                }
                else
                {
                    document.LoadFamily(this.fileInfo.FullName, new FiFamilyOption(), out fm);
                }

                trans.Commit();
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
                trans.RollBack();
                return false;
            }

            // When the load gives no Family, the family already in the document whose name equals
            // NameWithoutExtension exactly (case-sensitive) is used instead.
            if (fm is null)
            {
                fm = new FilteredElementCollector(document).OfClass(typeof(Family))
                    .FirstOrDefault(e => e.Name.Equals(this.NameWithoutExtension)) as Family;
            }

            // False only when the family is neither loaded nor found by name.
            if (fm is null) return false;

            m_Family = fm;
            // Only the first type id is taken; when the family has no types, FamilySymbol becomes
            // null while the method still returns true.
            foreach (ElementId id in fm.GetFamilySymbolIds())
            {
                typ = document.GetElement(id) as FamilySymbol;
                break;
            }
            m_FamilySymbol = typ;
            return true;
        }


        /// <summary>
        /// savoi si on peut activer placer famille dans projet
        /// return false si en mode reservation
        /// </summary>
        /// <returns></returns>
        internal bool isReservation()
        {
            return false;
        }
        /// <summary>
        /// set la famille methode dite première
        /// </summary>
        /// <param name="uiDocument"></param>
        internal void SetFamily(UIDocument uiDocument)
        {
            // Requires a prior load; without a FamilySymbol only a message is shown.
            if (this.FamilySymbol == null)
            {
                System.Windows.Forms.MessageBox.Show("problem FamilySymbol");
                return;
            }
            uiDocument.PromptForFamilyInstancePlacement(this.FamilySymbol);
        }
        /// <summary>
        /// Placement variant that also records the elements added during placement and
        /// post-processes those hosted on a duct.
        /// </summary>
        internal void SetFamilyMethode2(UIDocument uiDocument)
        {
            if (this.FamilySymbol == null)
            {
                System.Windows.Forms.MessageBox.Show("Erreur FamilySymbol.");
                return;
            }
            //la methode 1 ne fonctionne pas invalid context
            IList<Element> col = new FilteredElementCollector(uiDocument.Document).WhereElementIsElementType().ToElements();
            // Searched across all element types in the document to find one matching the loaded
            // symbol by name and family name.
            ElementType elementType = null;
            foreach (Element item in col)
            {
                // Matching by a name substring can hit several types; the loop stops at the first
                // one whose family name also matches, and otherwise elementType keeps the last
                // substring match.
                if (item.Name.Contains(this.FamilySymbol.Name))
                {
                    elementType = item as ElementType;
                    if (elementType != null && elementType.FamilyName.Equals(this.FamilySymbol.FamilyName)) break;
                }

            }
            // No type whose name contains the symbol's name was found.
            if (elementType == null)
            {
                MessageBox.Show("null","erreur 251424");
                return;
            }

            if (uiDocument.CanPlaceElementType(elementType))
            {
                try
                {
                    // Cleared before subscribing so the list holds only the ids added during this
                    // placement, filled by OnDocumentChanged.
                    FiPublicMethode._added_element_ids.Clear();
                    uiDocument.Application.Application.DocumentChanged +=
                              new EventHandler
                              <Autodesk.Revit.DB.Events.DocumentChangedEventArgs>
                              (FiPublicMethode.OnDocumentChanged);

                    // PlaceAirTerminalOnDuct lets the placement attach the instance to a duct.
                    Autodesk.Revit.UI.PromptForFamilyInstancePlacementOptions opt
                    = new Autodesk.Revit.UI.PromptForFamilyInstancePlacementOptions();
                    opt.PlaceAirTerminalOnDuct = true;

                    // Placement ending by user cancellation raises an exception in Revit, which
                    // the catch only logs, so the handler is still removed and the added ids are
                    // still processed.
                    uiDocument.PromptForFamilyInstancePlacement(this.FamilySymbol,opt);
                }
                catch (Exception ex)
                {
                    Log.Message(ex, 0);
                }
                finally
                {
                    // A new delegate over the same static method compares equal to the one added,
                    // so this removes the subscription.
                    uiDocument.Application.Application.DocumentChanged -=
                              new EventHandler
                              <Autodesk.Revit.DB.Events.DocumentChangedEventArgs>
                              (FiPublicMethode.OnDocumentChanged);
                }
                // Each element added during placement is checked for a hosting duct.
                if (FiPublicMethode._added_element_ids.Count() > 0)
                {

                    foreach (ElementId element_id in FiPublicMethode._added_element_ids)
                    {
                        var duct = FiPublicMethode.GetDuctHostingFamilySymbol(uiDocument, element_id);
                        if (duct != null)
                        {
                            // Each placed element hosted on a duct gets "Gaine.Diam" set to 250, in a
                            // transaction of its own since the placement has ended; [0] throws when
                            // the parameter is missing on either element.
                            var param = new WelrarioRvt.FiParameter
                                (duct.GetParameters("Diamètre")[0]);
                            Transaction trans = new Transaction(uiDocument.Document, "Gaine.Diam");
                            trans.Start();
                            uiDocument.Document.GetElement(element_id).GetParameters("Gaine.Diam")[0].Set(250);
                            trans.Commit();
                            System.Windows.Forms.MessageBox.Show(duct.Name + " " + param.ValueAsString);

                        }
                    }
                }
            }
            else
            {
                // A type that cannot be placed gets one of two warnings, chosen by whether its
                // category name contains "PROFIL" in any case.
                if (elementType.Category.Name.ToUpper().Contains("PROFIL"))
                {
                    FiPublicMethode.AfficherAvertissement(DicoLanguage.ms23);
                    return;
                }
                FiPublicMethode.AfficherAvertissement(DicoLanguage.ms24);

            }
        }

    }
}
