/*
 * Shows a hint with the tooltip text of the header item under the mouse, and hides it when the
 * mouse leaves or hovers over something without text. _hoverIndex remembers which item's hint is
 * showing, so repeated hover notifications for the same item do not show it again.
 */
using System.Drawing;
using System.Windows.Forms;
using SolsaRel.Specialized.ImageEditor.ImageSelection;
using SolsaRel.Specialized.ImageEditor.ImageSelectionNew.BackendInfos;

namespace SolsaRel.Specialized.ImageEditor.ImageSelectionNew.BackendBase
{
    internal sealed class LocalToolTipController
    {
        readonly TopSelectionRootControl _owner;
        readonly DevExpress.Utils.ToolTipController _toolTip;
        /// <summary>
        /// Index of the item whose hint is currently shown, or -1 when no hint is shown.
        /// </summary>
        int _hoverIndex;
        public LocalToolTipController(TopSelectionRootControl owner)
        {
            _owner = owner;
            _hoverIndex = -1;
            _toolTip = new DevExpress.Utils.ToolTipController();
            _toolTip.ConfigureMetrics();
        }

        public void NotifyMouseLeave()
        {
            _toolTip.HideHint();
        }

        Point calcToolTipLocation(Point location)
        {
            // Returned unchanged, so the hint appears at the mouse position in screen coordinates.
            return location;
        }

        public void NotifyHoverChanged(BackendHeaderItemWrapper currentHoverLayout)
        {
            if (currentHoverLayout != null && currentHoverLayout.UnderlyingInfo != null &&
            !string.IsNullOrEmpty(currentHoverLayout.UnderlyingInfo.ToolTipText))
            {
                // Showing the hint only when the index changes stops it being shown again on every
                // mouse move over the same item.
                if (_hoverIndex != currentHoverLayout.Index)
                {
                    _hoverIndex = currentHoverLayout.Index;
                    _toolTip.ShowHint(
                        currentHoverLayout.UnderlyingInfo.ToolTipText,
                        calcToolTipLocation(Control.MousePosition));
                }
            }
            else
            {
                // Resetting to -1 makes a later hover over the same item show its hint again.
                _hoverIndex = -1;
                _toolTip.HideHint();
            }
        }
    }
}
