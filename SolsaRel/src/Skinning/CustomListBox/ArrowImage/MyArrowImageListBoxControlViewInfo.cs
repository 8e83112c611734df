/*
 * View info for the arrow-image list box whose only job is choosing the item painter. When
 * IsSkinnedHighlightingEnabled is true, it picks the skinned painter, which draws the bar through
 * DrawItemBarCore. Otherwise it picks the plain painter, which fills each item's bounds with its
 * appearance.
 */
using DevExpress.Skins;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.ViewInfo;
using DevExpress.XtraEditors.Registrator;
using DevExpress.XtraEditors.Drawing;
using DevExpress.Accessibility;

namespace SolsaRel.Skinning.CustomListBox.ArrowImage
{
    public class MyArrowImageListBoxControlViewInfo : DevExpress.XtraEditors.ViewInfo.BaseListBoxViewInfo
    {
        public MyArrowImageListBoxControlViewInfo(DevExpress.XtraEditors.BaseListBoxControl owner) : base(owner) { }

        protected override DevExpress.XtraEditors.Drawing.BaseListBoxItemPainter CreateItemPainter()
        {
            if (IsSkinnedHighlightingEnabled)
                return new MyArrowImageListBoxControlSkinItemPainter();

            return new MyArrowImageListBoxControlItemPainter();
        }
    }
}
