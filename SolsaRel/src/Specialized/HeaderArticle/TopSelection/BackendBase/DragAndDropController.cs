using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using SolsaRel.Specialized.HeaderArticle.TopSelection.BackendDimensions;
using SolsaRel.Specialized.HeaderArticle.TopSelection.BackendInfos;
using SolsaRel.Specialized.HeaderArticle.TopSelection.BackendViewInfos;

namespace SolsaRel.Specialized.HeaderArticle.TopSelection.BackendBase
{
    /// <summary>
    /// Reorders the header items by dragging one with the left mouse button and dropping it before
    /// or after another; the dragged item is carried as its Unique text.
    /// </summary>
    internal sealed class DragAndDropController
    {
        private readonly TopSelectionRootControl _owner;
        private bool _mouseDownOnItem;
        private Point _mouseDownPoint;
        private BackendHeaderItemWrapper _draggingItem;

        public DragAndDropController(TopSelectionRootControl owner)
        {
            _owner = owner;
            _owner.AllowDrop = true;
            DragIndicatorInformation = new DragIndicatorInformation();
        }

        public DragIndicatorInformation DragIndicatorInformation { get; private set; }

        public void NotifyMouseDown(MouseEventArgs e, HitTestResult hitInfo)
        {
            if (e.Button == MouseButtons.Left && hitInfo.Layout != null)
            {
                _mouseDownOnItem = true;
                _mouseDownPoint = e.Location;
                _draggingItem = hitInfo.Layout;
            }
        }

        public void NotifyMouseUp(MouseEventArgs e, HitTestResult hitInfo)
        {
            _mouseDownOnItem = false;
        }

        public void NotifyMouseMove(MouseEventArgs e, HitTestResult hitInfo)
        {
            if (_mouseDownOnItem && e.Button == MouseButtons.Left &&
                (Math.Abs(e.X - _mouseDownPoint.X) > DimensionInfos.DragDelta ||
                 Math.Abs(e.Y - _mouseDownPoint.Y) > DimensionInfos.DragDelta))
            {
                _mouseDownOnItem = false;
                _draggingItem.DragState = DragState.OverMyself;
                _owner.DoDragDrop(new DataObject(DataFormats.Text, _draggingItem.Unique), DragDropEffects.Move);
            }
        }

        public void NotifyDragEnter(DragEventArgs e, HitTestResult hitInfo)
        {
            NotifyDragOver(e, hitInfo);
        }

        public void NotifyDragOver(DragEventArgs e, HitTestResult hitInfo)
        {
            var unique = e.Data.GetData(typeof(string)) as string;
            if (_draggingItem == null || unique != _draggingItem.Unique || hitInfo.Layout == null ||
                hitInfo.Layout == _draggingItem)
            {
                e.Effect = DragDropEffects.None;
                if (_draggingItem != null) _draggingItem.DragState = DragState.OverMyself;
                DragIndicatorInformation.DragIndicatorVisible = false;
            }
            else
            {
                e.Effect = DragDropEffects.Move;
                _draggingItem.DragState = DragState.OverAllowedDropOther;
                DragIndicatorInformation.ShowIndicatorBesideItem = hitInfo.Layout;
                DragIndicatorInformation.IndicatorLocation = getLocation(e, hitInfo.Layout);
                DragIndicatorInformation.DragIndicatorVisible = true;
            }
            _owner.Invalidate();
        }

        /// <summary>
        /// Moves the dragged item before or after the item under the mouse, renumbers all items and
        /// selects the moved one.
        /// </summary>
        public void NotifyDragDrop(DragEventArgs e, HitTestResult hitInfo, ref BackendHeaderItemWrapper[] infos)
        {
            var unique = e.Data.GetData(typeof(string)) as string;
            if (_draggingItem != null && unique == _draggingItem.Unique && hitInfo.Layout != null &&
                hitInfo.Layout != _draggingItem)
            {
                var list = infos.ToList();
                list.Remove(_draggingItem);
                var insertIndex = list.IndexOf(hitInfo.Layout) +
                                  (getLocation(e, hitInfo.Layout) == DragIndicatorLocation.After ? 1 : 0);
                list.Insert(insertIndex, _draggingItem);
                for (var i = 0; i < list.Count; i++)
                {
                    list[i].Index = i;
                }
                infos = list.ToArray();
                _owner.SelectItemAt(insertIndex);
                _owner.NotifyNeedUpdateUI();
            }

            endDrag();
        }

        public void NotifyGiveFeedback(GiveFeedbackEventArgs e)
        {
            e.UseDefaultCursors = true;
        }

        public void NotifyDragLeave()
        {
            DragIndicatorInformation.DragIndicatorVisible = false;
            _owner.Invalidate();
        }

        private DragIndicatorLocation getLocation(DragEventArgs e, BackendHeaderItemWrapper target)
        {
            var rect = OneCombinedItemViewInfo.GetHitItemRect(target);
            var point = _owner.PointToClient(new Point(e.X, e.Y));
            return point.X - rect.Left < rect.Right - point.X ? DragIndicatorLocation.Before : DragIndicatorLocation.After;
        }

        private void endDrag()
        {
            if (_draggingItem != null) _draggingItem.DragState = DragState.None;
            _draggingItem = null;
            DragIndicatorInformation.ShowIndicatorBesideItem = null;
            DragIndicatorInformation.DragIndicatorVisible = false;
            _owner.Refresh();
        }
    }
}
