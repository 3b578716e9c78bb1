using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace NormeBex
{
    /// <summary>
    /// Shows and edits the documentation of a family and its tags. OK saves the documentation
    /// beside the family and the tags in the library's tags file.
    /// </summary>
    public partial class WindowFamilyDoc : Window
    {
        private FamilyItem m_FamilyItem;
        private DataManager m_DataManager;
        private FamilyDocumentation m_FamilyDocumentation;

        public WindowFamilyDoc(FamilyItem familyItem, DataManager dataManager)
        {
            InitializeComponent();
            m_FamilyItem = familyItem;
            m_DataManager = dataManager;
            m_FamilyDocumentation = familyItem.FamilyDocumentation ?? new FamilyDocumentation();
            Title = Title + " - " + familyItem.fileInfo.Name;

            txtDisplayName.Text = m_FamilyDocumentation.DisplayName;
            txtVersion.Text = m_FamilyDocumentation.Version;
            txtMark.Text = m_FamilyDocumentation.Mark;
            txtModel.Text = m_FamilyDocumentation.Model;
            txtReference.Text = m_FamilyDocumentation.Reference;
            txtDocLinkWebSite.Text = m_FamilyDocumentation.DocLinkWebSite;
            txtEditorName.Text = m_FamilyDocumentation.EditorName;
            txtEditorWebSite.Text = m_FamilyDocumentation.EditorWebSite;
            chkDuct.IsChecked = m_FamilyDocumentation.IsDralaliaDuctCompatible;
            chkTthEau.IsChecked = m_FamilyDocumentation.IsTthEauCompatible;
            chkSaniWin.IsChecked = m_FamilyDocumentation.isSaniWinCompatible;
            chkAssistant.IsChecked = m_FamilyDocumentation.hasAssistant;

            TagsFamily tags = TagsFamily.Load(m_DataManager.Bible.PathTagsFIle);
            List<string> listTags = tags == null ? null : tags.GetListTags(familyItem.fileInfo.Name);
            if (listTags != null)
            {
                txtTags.Text = string.Join(";", listTags);
            }
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            m_FamilyDocumentation.DisplayName = txtDisplayName.Text.Trim();
            m_FamilyDocumentation.Version = txtVersion.Text.Trim();
            m_FamilyDocumentation.Mark = txtMark.Text.Trim();
            m_FamilyDocumentation.Model = txtModel.Text.Trim();
            m_FamilyDocumentation.Reference = txtReference.Text.Trim();
            m_FamilyDocumentation.DocLinkWebSite = txtDocLinkWebSite.Text.Trim();
            m_FamilyDocumentation.EditorName = txtEditorName.Text.Trim();
            m_FamilyDocumentation.EditorWebSite = txtEditorWebSite.Text.Trim();
            m_FamilyDocumentation.IsDralaliaDuctCompatible = chkDuct.IsChecked == true;
            m_FamilyDocumentation.IsTthEauCompatible = chkTthEau.IsChecked == true;
            m_FamilyDocumentation.isSaniWinCompatible = chkSaniWin.IsChecked == true;
            m_FamilyDocumentation.hasAssistant = chkAssistant.IsChecked == true;
            m_FamilyDocumentation.LastModification = DateTime.Now;
            if (!FamilyDocumentation.SaveFamilyDocumentation(m_FamilyDocumentation, m_FamilyItem.SPathDocumentation))
            {
                return;
            }

            string sPathTags = m_DataManager.Bible.PathTagsFIle;
            TagsFamily tags = TagsFamily.Load(sPathTags) ?? new TagsFamily();
            List<string> listTags = txtTags.Text.Split(';').Select(t => t.Trim()).Where(t => t.Length > 0).ToList();
            tags.AddOrModify(new TagFamily(m_FamilyItem.fileInfo.Name, listTags));
            if (!TagsFamily.Save(tags, sPathTags))
            {
                return;
            }
            m_FamilyItem.FamilyDocumentation = m_FamilyDocumentation;
            DialogResult = true;
        }
    }
}
