/*
 * Sets up a tree list as a read-only navigation view, with no in-place editing, column headers,
 * focus rectangle, grid lines or indicator. Root lines and expand buttons stay visible, and glyphs
 * take the skin colours.
 */
using DevExpress.XtraTreeList;
namespace SolsaRel.Skinning.CustomTreeList.Normal
{
    public static class TreeListHelper
    {

        public static void ConfigureTreeUI(TreeList treeView)
        {
            treeView.OptionsBehavior.ImmediateEditor = false;
            treeView.OptionsBehavior.Editable = false;

            treeView.OptionsView.AllowGlyphSkinning = true;
            treeView.OptionsView.ShowColumns = false;
            treeView.OptionsView.FocusRectStyle = DevExpress.XtraTreeList.DrawFocusRectStyle.None;

            treeView.OptionsView.ShowHorzLines = false;
            treeView.OptionsView.ShowIndentAsRowStyle = true;
            treeView.OptionsView.ShowIndicator = false;
            treeView.OptionsView.ShowVertLines = false;
            treeView.OptionsView.ShowRoot = true;
            treeView.OptionsView.ShowButtons = true;

        }
    }
}
