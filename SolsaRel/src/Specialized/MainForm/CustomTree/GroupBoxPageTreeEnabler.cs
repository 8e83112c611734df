/*
 * Static helpers that restyle a TreeList. SetTreeColors gives the empty area, rows and selected
 * rows one text-edit background color and removes the border, and EnableBorder restores the
 * default border.
 */
using System.Windows.Forms;
using DevExpress.XtraTreeList;
using SolsaRel.Skinning;
using System.Drawing;
using DevExpress.XtraEditors.Controls;
using DevExpress.Utils.Drawing;
using ObjectPainter = DevExpress.Utils.Drawing.ObjectPainter;

namespace SolsaRel.Specialized.MainForm.CustomTree
{
    public class GroupBoxPageTreeEnabler
    {
        public GroupBoxPageTreeEnabler() { }

        public static void SetTreeColors(TreeList treeView)
        {
            // With selected rows painted like normal rows, selection no longer shows through the
            // background.
            Color color = SkinHelper.TextEditBackgroundColor;
            treeView.Appearance.Empty.BackColor = color;
            // Each UseBackColor flag is needed for its BackColor to override the skin.
            treeView.Appearance.Empty.Options.UseBackColor = true;
            treeView.Appearance.Row.BackColor = color;
            treeView.Appearance.Row.Options.UseBackColor = true;
            treeView.Appearance.SelectedRow.BackColor = color;
            treeView.Appearance.SelectedRow.Options.UseBackColor = true;
            treeView.BorderStyle = BorderStyles.NoBorder;
        }

        public static void EnableBorder(TreeList treeView)
        {
            treeView.BorderStyle = BorderStyles.Default;
        }
    }
}
