/*
 * Keeps every row of a breadcrumb node popup list at 28 pixels and paints rows itself. Hovered or
 * selected rows get a shared highlight fill, and the item text is then drawn inset. It also swaps
 * in the custom view info and painter, so the list's item painters come from this folder's
 * classes.
 */
using System.Windows.Forms;
using DevExpress.XtraEditors.ViewInfo;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Popup;

namespace SolsaRel.Skinning.CustomBreadCrumbEdit
{
    public class MyBreadCrumbNodePopupListBox : BreadCrumbNodePopupListBox
    {
        private const int OneItemHeight = 28;

        public MyBreadCrumbNodePopupListBox(BreadCrumbNodePopupForm popupForm)
            : base(popupForm)
        {
            // The handler is attached in the constructor so it covers every row from the first
            // paint. It sets Handled, so the default row drawing is skipped.
            DrawItem += onDrawItem;
        }

        protected override BaseStyleControlViewInfo CreateViewInfo()
        {
            return new MyBreadCrumbNodePopupListBoxViewInfo(this);
        }

        protected override BaseControlPainter CreatePainter()
        {
            return new MyBreadCrumbNodePopupListBoxPainter();
        }

        public override int ItemHeight
        {
            get
            {
                return OneItemHeight;
            }
            // Any value assigned here is discarded and the base always receives 28, so the getter
            // and the base stay in agreement.
            set
            {
                base.ItemHeight = OneItemHeight;
            }
        }

        private static void onDrawItem(object sender, ListBoxDrawItemEventArgs e)
        {
            var isSelected = e.State.HasFlag(DrawItemState.Selected);
            var isHot = e.State.HasFlag(DrawItemState.HotLight);

            var backColor = (isSelected || isHot) ? SkinHelper.SelectedItemBackgroundColor : e.Appearance.BackColor;
            e.Graphics.FillRectangle(SkinHelper.GetUntranslatedBrush(backColor), e.Bounds);

            // The text rectangle moves 6 right and 1 up and is narrowed by 12, which is 6 on each
            // side. Subtracting -1 makes it one pixel taller. A 200x28 row at (0,0) gives
            // (6,-1,188,29).
            var bounds = e.Bounds;
            bounds.Offset(6, -1);
            bounds.Width -= 12;
            bounds.Height -= -1;
            e.Cache.DrawString(e.Item.ToString(), e.Appearance.Font, SkinHelper.GetUntranslatedBrush(e.Appearance.ForeColor), bounds, e.Appearance.GetStringFormat());
            e.Handled = true;
        }
    }
}
