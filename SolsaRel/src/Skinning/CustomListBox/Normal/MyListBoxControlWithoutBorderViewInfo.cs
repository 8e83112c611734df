/*
 * Lets a list box swap in item painters that carry "WithoutFocusRectangle" in their names.
 */
using DevExpress.Skins;
using DevExpress.XtraEditors.ViewInfo;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors;

namespace SolsaRel.Skinning.CustomListBox.Normal
                    {
    public class MyListBoxControlWithoutBorderViewInfo : BaseListBoxViewInfo
        {
        public MyListBoxControlWithoutBorderViewInfo(BaseListBoxControl item)
            : base(item)
            {
            }

        protected override BaseListBoxItemPainter CreateItemPainter()
            {
            // Uses the skin item painter when skinned highlighting is enabled, and the plain item
            // painter otherwise.
            if (IsSkinnedHighlightingEnabled)
                return new ListBoxWithoutFocusRectangleSkinItemPainter();
		    return new ListBoxWithoutFocusRectangleItemPainter();
            }
        }
    }
