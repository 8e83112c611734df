using System;
using System.Drawing;
using System.Reflection;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraTab;
using DevExpress.XtraTreeList.Columns;
using SolsaRel.Skinning.CustomButton.Normal;
using SolsaRel.Skinning.CustomCheckEdit;
using SolsaRel.Skinning.CustomComboBoxEdit;
using SolsaRel.Skinning.CustomForm;
using SolsaRel.Skinning.CustomListBox.ArrowImage;
using SolsaRel.Skinning.CustomListBox.Normal;
using SolsaRel.Skinning.CustomMemoEdit;
using SolsaRel.Skinning.CustomTabControl;
using SolsaRel.Skinning.CustomTextEdit.Normal;
using SolsaRel.Skinning.CustomTreeList.Extended;
using SolsaRel.Skinning.CustomTreeList.Normal;
using Xunit;

namespace NorvoFen.Tests.SolsaRel
{
    [Collection(UiThread.Collection)]
    public class SkinnedDialogTests
    {
        /// <summary>
        /// A settings dialog as the program builds them: a navigation list beside tab pages with
        /// edits, a list and a tree, and OK/Cancel in the bottom panel.
        /// </summary>
        private sealed class SettingsDialog : MyXtraForm
        {
            public readonly MyTextEdit NameEdit = new MyTextEdit { Location = new Point(12, 12), Width = 260 };
            public readonly MyMemoEdit NotesEdit = new MyMemoEdit { Location = new Point(12, 50), Size = new Size(260, 80) };
            public readonly MyComboBoxEdit KindCombo = new MyComboBoxEdit { Location = new Point(12, 140), Width = 260 };
            public readonly MyCheckEdit PublishCheck = new MyCheckEdit { Location = new Point(12, 180), Text = "Veröffentlichen" };
            public readonly MyListBoxControl PagesList = new MyListBoxControl { Location = new Point(12, 12), Size = new Size(160, 200) };
            public readonly MyTreeList Tree = new MyTreeList { Location = new Point(190, 12), Size = new Size(200, 200) };
            public readonly MyHelperXtraTabControl Tabs = new MyHelperXtraTabControl { Dock = DockStyle.Fill };
            public readonly MyArrowImageListBoxControl Navigation = new MyArrowImageListBoxControl { Dock = DockStyle.Left, Width = 150 };
            public readonly MySimpleButton OkButton = new MySimpleButton { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(430, 10), Anchor = AnchorStyles.Top | AnchorStyles.Right };
            public readonly MySimpleButton CancelButton2 = new MySimpleButton { Text = "Abbrechen", DialogResult = DialogResult.Cancel, Location = new Point(520, 10), Anchor = AnchorStyles.Top | AnchorStyles.Right };

            public SettingsDialog()
            {
                Text = "Einstellungen";
                ClientSize = new Size(620, 360);
                StartPosition = FormStartPosition.CenterScreen;

                var general = new MyLazyHelperXtraTabPage { Text = "Allgemein" };
                general.Controls.AddRange(new Control[] { NameEdit, NotesEdit, KindCombo, PublishCheck });
                var pages = new MyLazyHelperXtraTabPage { Text = "Seiten" };
                pages.Controls.AddRange(new Control[] { PagesList, Tree });
                Tabs.TabPages.Add(general);
                Tabs.TabPages.Add(pages);

                KindCombo.Properties.Items.AddRange(new object[] { "Blog", "Shop", "Galerie" });
                PagesList.Items.AddRange(new object[] { "Startseite", "Über uns", "Kontakt" });
                Tree.Columns.Add(new TreeListColumn { FieldName = "Name", Visible = true });
                var root = Tree.AppendNode(new object[] { "Website" }, null);
                ExtendedTreeListControl.AddDynamicChildDummyNode(root);
                Tree.WantRefreshDynamicChildren += (s, e) =>
                {
                    Tree.AppendNode(new object[] { "Impressum" }, e.Node);
                    Tree.AppendNode(new object[] { "Datenschutz" }, e.Node);
                };

                var bottom = new FormBottomPanel { Dock = DockStyle.Bottom };
                bottom.Controls.AddRange(new Control[] { OkButton, CancelButton2 });
                Controls.Add(Tabs);
                Controls.Add(Navigation);
                Controls.Add(bottom);
                AcceptButton = OkButton;
                CancelButton = CancelButton2;
                Navigation.BindToTabControl(Tabs);
            }
        }

        /// <summary>
        /// Types the text as keyboard characters (WM_CHAR) into the control's window procedure.
        /// </summary>
        private static void type(Control control, string text)
        {
            var wndProc = typeof(Control).GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic);
            foreach (char c in text)
            {
                var message = Message.Create(control.Handle, 0x0102, (IntPtr)c, IntPtr.Zero);
                var args = new object[] { message };
                wndProc.Invoke(control, args);
            }
        }

        [Fact]
        public void SkinnedDialog_OpensAndItsControlsTakeInput()
        {
            DialogResult result = DialogResult.None;
            string typedName = null, chosenKind = null, treeChildren = null, afterDrop = null, beforeDrop = null;
            bool published = false;
            XtraTabPage pageAfterNavigation = null;
            object listSelection = null;

            UiThread.Run(() =>
            {
                using (var dialog = new SettingsDialog())
                {
                    UiThread.After(300, () =>
                    {
                        dialog.NameEdit.MaskBox.Select();
                        type(dialog.NameEdit.MaskBox, "Meine Seite");
                        typedName = dialog.NameEdit.Text;

                        dialog.KindCombo.SelectedIndex = 1;
                        chosenKind = dialog.KindCombo.Text;
                        dialog.PublishCheck.Checked = true;
                        published = dialog.PublishCheck.Checked;

                        // Choosing "Seiten" in the navigation list switches the tab page.
                        dialog.Navigation.SelectedIndex = 1;
                        pageAfterNavigation = dialog.Tabs.SelectedTabPage;

                        dialog.PagesList.SelectedIndex = 2;
                        listSelection = dialog.PagesList.SelectedItem;

                        // Expanding a node whose children are not loaded yet asks for them.
                        dialog.Tree.Nodes[0].Expanded = true;
                        treeChildren = string.Join(",", dialog.Tree.Nodes[0].Nodes.Select(n => n.GetNodeText()));
                        // The second child dropped after the first, and the first dropped before the second, stay put.
                        var website = dialog.Tree.Nodes[0];
                        dialog.Tree.DoDropElement(website.Nodes[1], website.Nodes[0], ExtendedTreeDropOperationType.ReorderAsSiblingAfter, null);
                        afterDrop = string.Join(",", website.Nodes.Select(n => n.GetNodeText()));
                        dialog.Tree.DoDropElement(website.Nodes[0], website.Nodes[1], ExtendedTreeDropOperationType.ReorderAsSiblingBefore, null);
                        beforeDrop = string.Join(",", website.Nodes.Select(n => n.GetNodeText()));

                        dialog.OkButton.PerformClick();
                    });
                    result = dialog.ShowDialog();
                }
            });

            Assert.Equal("Meine Seite", typedName);
            Assert.Equal("Shop", chosenKind);
            Assert.True(published);
            Assert.Equal("Seiten", pageAfterNavigation.Text);
            Assert.Equal("Kontakt", listSelection);
            Assert.Equal("Impressum,Datenschutz", treeChildren);
            Assert.Equal("Impressum,Datenschutz", afterDrop);
            Assert.Equal("Impressum,Datenschutz", beforeDrop);
            Assert.Equal(DialogResult.OK, result);
        }
    }
}
