/*
 * Drives how a custom list box draws its border and items. CalcBorderState drops the hover flag
 * once the pointer leaves the control. CreateItemPainter swaps in item painters without a focus
 * rectangle when the owning control asks for that, choosing the skinned or plain variant.
 * GetBorderPainterCore uses a skin-driven border painter built from the injected provider, and
 * otherwise falls back to the stock painter.
 */
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.ViewInfo;
using SolsaRel.Skinning.CustomTextEdit.BorderSkinning;

namespace SolsaRel.Skinning.CustomListBox.Normal
{
    public class MyListBoxControlViewInfo : BaseListBoxViewInfo
    {
        /// <summary>
        /// May be null; GetBorderPainterCore then falls back to the base border painter.
        /// </summary>
        private readonly IMyBorderSkinInfoProvider _skinInfoProvider;

        public MyListBoxControlViewInfo(BaseListBoxControl item, IMyBorderSkinInfoProvider skinInfoProvider)
            : base(item)
        {
            _skinInfoProvider = skinInfoProvider;
        }

        public override ObjectState CalcBorderState()
        {
            var state = base.CalcBorderState();

            // Bounds is in parent coordinates, so it goes through Parent to reach screen space.
            // The border loses its hover look whenever the pointer is outside the control, and keeps
            // its focused look while it holds keyboard focus.
            if (state.HasFlag(ObjectState.Hot) && OwnerControl.Parent.RectangleToScreen(OwnerControl.Bounds).Contains(System.Windows.Forms.Control.MousePosition) == false)
                state = state & ~ObjectState.Hot;

            return state;
        }

        protected override BaseListBoxItemPainter CreateItemPainter()
        {
            // The cast throws InvalidCastException if this view info is attached to any other
            // BaseListBoxControl.
            var customListBoxControl = (MyListBoxControl)OwnerControl;

            if (customListBoxControl.WantHideFocusRectangle)
            {
                // The skinned painter is used under skinned highlighting and the plain one
                // otherwise, so both look-and-feel modes lose the focus rectangle.
                if (IsSkinnedHighlightingEnabled)
                {
                    return new ListBoxWithoutFocusRectangleSkinItemPainter();
                }
                else
                {
                    return new ListBoxWithoutFocusRectangleItemPainter();
                }
            }

            return base.CreateItemPainter();
        }

        protected override DevExpress.Utils.Drawing.BorderPainter GetBorderPainterCore()
        {
            // The custom painter is built only at run time, with a provider whose skin info is
            // non-empty.
            if (DesignModeHelper.IsDesignMode || _skinInfoProvider == null || _skinInfoProvider.BorderSkinInfo.IsEmpty())
                return base.GetBorderPainterCore();
            else
                return new MySkinTextBorderPainter(OwnerControl.LookAndFeel, _skinInfoProvider);
        }
    }
}
