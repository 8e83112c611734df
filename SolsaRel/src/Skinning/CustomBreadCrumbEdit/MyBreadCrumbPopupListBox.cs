/*
 * Customizes the DevExpress bread-crumb popup list so each row has a fixed height of 28 pixels and
 * is painted by its own handler. The constructor hooks the DrawItem event. That handler fills the
 * row background, using the skin's selected-item colour for selected or hot-tracked rows, then
 * draws the item text inset from the sides. A custom view info is supplied for layout.
 */
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Popup;
using DevExpress.XtraEditors.ViewInfo;
using SolsaRel.Skinning;

namespace SolsaRel.Skinning.CustomBreadCrumbEdit
{
    public class MyBreadCrumbPopupListBox : BreadCrumbPopupListBox
    {
        /// <summary>
        /// Höhe eines Eintrags (auch in Dropdown-Liste)
        /// </summary>
        private const int OneItemHeight = 28;

        public MyBreadCrumbPopupListBox(BreadCrumbPopupFormBase ownerForm)
            : base(ownerForm)
        {
            // Subscribing in the constructor means every instance paints its rows through
            // onDrawItem from creation on.
            base.DrawItem += onDrawItem;
        }

        protected override BaseStyleControlViewInfo CreateViewInfo()
        {
            return new MyBreadCrumbPopupListBoxViewInfo(this);
        }

        /// <summary>
        /// Höhe eines Eintrags (auch im Dropdown)
        /// </summary>
        public override int ItemHeight
        {
            get { return OneItemHeight; }
            set
            {
                // The assigned value is ignored and the base always receives the constant, so
                // callers cannot change the row height.
                base.ItemHeight = OneItemHeight;
            }
        }

        private static void onDrawItem(object sender, ListBoxDrawItemEventArgs e)
        {
            // Selektiert?
            bool isSelected = e.State.HasFlag(DrawItemState.Selected);

            // HotTrack?
            bool isHotTrack = e.State.HasFlag(DrawItemState.HotLight);

            e.Graphics.FillRectangle(
                SkinHelper.GetUntranslatedBrush(isSelected || isHotTrack
                    ? SkinHelper.SelectedItemBackgroundColor
                    : e.Appearance.BackColor),
                e.Bounds);

            // Bounds is copied into a local struct, so the adjustments below change only the text
            // area and not the background that was already filled. Shifting right by 6 and
            // reducing the width by 12 leaves a 6-pixel margin on each side; for example, a
            // 200-pixel-wide row gets 188 pixels for its text.
            Rectangle r = e.Bounds;
            r.Offset(6, -1);
            r.Width -= 12;
            r.Height -= -1;

            e.Cache.DrawString(e.Item.ToString(),
                               e.Appearance.Font,
                               SkinHelper.GetUntranslatedBrush(e.Appearance.ForeColor),
                               r,
                               e.Appearance.GetStringFormat());

            // Setting Handled stops the list box from drawing the item again over this custom
            // painting.
            e.Handled = true;
        }
    }
}
