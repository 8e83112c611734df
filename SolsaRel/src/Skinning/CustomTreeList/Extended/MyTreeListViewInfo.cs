using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.ViewInfo;

namespace SolsaRel.Skinning.CustomTreeList.Extended
{
    /// <summary>
    /// View info of the skinned trees: rows painted in the dialog font and text colour.
    /// </summary>
    public class MyTreeListViewInfo : TreeListViewInfo
    {
        public MyTreeListViewInfo(TreeList treeList)
            : base(treeList)
        {
            PaintAppearance.Row.ForeColor = SkinHelper.DialogElementTextColor;
        }
    }
}
