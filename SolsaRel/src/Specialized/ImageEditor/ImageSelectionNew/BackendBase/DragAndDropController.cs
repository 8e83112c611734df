#region Using Directives

using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using SolsaRel.Specialized.ImageEditor.ImageSelectionNew.BackendInfos;
using SolsaRel.Specialized.ImageEditor.ImageSelectionNew.BackendViewInfos;

#endregion

namespace SolsaRel.Specialized.ImageEditor.ImageSelectionNew.BackendBase
{
    /// <summary>
    /// Controls the drag and dropping of items in the control.
    /// </summary>
    internal sealed class DragAndDropController
    {
        private readonly TopSelectionRootControl _owner;

        private Boolean _draggingFromGrid;
        private Point _draggingStartPoint;

        private BackendHeaderItemWrapper _draggingItem;

        /// <summary>
        /// Gets the drag indicator information.
        /// </summary>
        /// <value>The drag indicator location.</value>
        public DragIndicatorInformation DragIndicatorInformation { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="DragAndDropController"/> class.
        /// </summary>
        /// <param name="owner">The owner of the drag and drop controller</param>
        public DragAndDropController(TopSelectionRootControl owner)
        {
            _owner = owner;

            // AllowDrop is set from AllowDragAndDrop here, when the controller is created.
            _owner.AllowDrop = _owner.AllowDragAndDrop;

            DragIndicatorInformation = new DragIndicatorInformation();
        }

        /// <summary>
        /// Notifies the controller about a mouse button down event.
        /// </summary>
        /// <param name="e">The mouse event arguments</param>
        /// <param name="hitInfo">The hit information about the hit test.</param>
        public void NotifyMouseDown(MouseEventArgs e, HitTestResult hitInfo)
        {
            // Only a left press on an item arms a drag. The item is selected at once, even if the
            // mouse never moves far enough to start a drag.
            if (_owner.AllowDragAndDrop && e.Button == MouseButtons.Left && hitInfo.Layout != null)
            {
                _draggingFromGrid = true;
                _draggingStartPoint = new Point(e.X, e.Y);
                _draggingItem = hitInfo.Layout;

                _owner.SelectItemAt(_draggingItem.Index);
            }
        }

        /// <summary>
        /// Notifies the controller about a mouse button up event.
        /// </summary>
        /// <param name="e">The mouse event arguments</param>
        /// <param name="hitInfo">The hit information about the hit test.</param>
        public void NotifyMouseUp(MouseEventArgs e, HitTestResult hitInfo)
        {
            // Releasing the button before the move threshold is passed disarms the pending drag
            // and hides the indicator.
            if (_owner.AllowDragAndDrop && _draggingFromGrid)
            {
                _draggingFromGrid = false;
                DragIndicatorInformation.DragIndicatorVisible = false;
                _owner.Refresh();
            }
        }

        /// <summary>
        /// Starts the dragging of the item.
        /// </summary>
        private void startDragging()
        {
            // The flag is cleared before DoDragDrop, which does not return until the drop or
            // cancel, so later mouse moves cannot start a second drag.
            _draggingFromGrid = false;
            _draggingItem.DragState = DragState.OverMyself;
            // The payload is the item's Unique string as text. The drag handlers read it back with
            // GetData(typeof(String)) to tell the dragged item apart.
            var dObject = new DataObject(DataFormats.Text, _draggingItem.Unique);
            _owner.DoDragDrop(dObject, DragDropEffects.Copy);
        }

        /// <summary>
        /// Notifies the controller about a mouse move event.
        /// </summary>
        /// <param name="e">The mouse event arguments</param>
        /// <param name="hitInfo">The hit information about the hit test.</param>
        public void NotifyMouseMove(MouseEventArgs e, HitTestResult hitInfo)
        {
            if (_owner.AllowDragAndDrop && _draggingFromGrid)
            {
                // The drag starts only after moving more than 10 pixels on either axis, e.g. 11 px
                // right starts it and 10 px does not.
                if (Math.Abs(e.X - _draggingStartPoint.X) > 10 || Math.Abs(e.Y - _draggingStartPoint.Y) > 10)
                {
                    startDragging();
                }
            }
        }

        /// <summary>
        /// Notifies the controller about a drag drop event.
        /// </summary>
        /// <param name="e">The drag event arguments</param>
        /// <param name="hitInfo">The hit information about the hit test.</param>
        /// <param name="infos">The infos</param>
        public void NotifyDragDrop(DragEventArgs e, HitTestResult hitInfo,
                                   ref BackendHeaderItemWrapper[] infos)
        {
            // A drop that is not on an item skips the reorder but still resets the indicator
            // below.
            if (_owner.AllowDragAndDrop && hitInfo.Layout != null)
            {
                var unique = e.Data.GetData(typeof(String)) as String;

                // Dropping an item onto itself, data that carries no text, or a drag that did not
                // start here leaves the order unchanged.
                if (_draggingItem != null && !String.IsNullOrEmpty(unique) && unique != hitInfo.Layout.Unique)
                {
                    Rectangle hitItemRect = OneCombinedItemViewInfo.GetHitItemRect(hitInfo.Layout);
                    Point pointLeftTop = _owner.PointToClient(new Point(e.X, e.Y));

                    int xShiftFromLeft = pointLeftTop.X - hitItemRect.Left;
                    int xShiftFromRight = hitItemRect.Right - pointLeftTop.X;

                    // Nearer the left edge puts the indicator on the Left; a tie goes Right. E.g.
                    // item 100..200, drop at X 150: 50 vs 50 gives Right.
                    DragIndicatorInformation.IndicatorLocation = xShiftFromLeft < xShiftFromRight
                                                                     ? DragIndicatorLocation.Left
                                                                     : DragIndicatorLocation.Right;
                    
                    var sortedList = infos.ToList();

                    // Removing the dragged item shifts every later item down by one. The offset is
                    // 0 when the target lies before the dragged item and -1 when it lies after it.
                    bool bIsForward = _draggingItem.Index > hitInfo.Layout.Index;
                    int index = bIsForward ? 0 : -1;

                    // This relies on each item's Index equalling its position in infos; the
                    // renumbering loop below restores that after the move.
                    BackendHeaderItemWrapper toMove = sortedList[_draggingItem.Index];
                    sortedList.Remove(toMove);

                    // E.g. items 0..4, item 1 dropped on item 3: Left inserts at -1+3=2 (before
                    // old item 3), Right at 3 (after it). Item 3 dropped on item 1, Right: inserts
                    // at 0+1+1=2.
                    int insertIndex;
                    if (DragIndicatorInformation.IndicatorLocation == DragIndicatorLocation.Left)
                    {
                        insertIndex = index + hitInfo.Layout.Index;
                    }
                    else
                    {
                        insertIndex = index + hitInfo.Layout.Index + 1;
                    }
                    sortedList.Insert(insertIndex, toMove);

                    for (int i = 0; i < sortedList.Count; i++)
                    {
                        sortedList[i].Index = i;
                    }

                    // The caller's array reference is replaced through ref with the reordered one.
                    infos = sortedList.ToArray();

                    // Selects the moved item at its new position.
                    _owner.SelectItemAt(insertIndex);
                }
            }

            // This cleanup runs for every drop, including rejected ones and drops outside any
            // item.
            DragIndicatorInformation.ShowIndicatorBesideItem = null;
            DragIndicatorInformation.DragIndicatorVisible = false;
            _draggingItem = null;
            
            _owner.Refresh();
        }

        /// <summary>
        /// Notifies the controller about a drag enter event.
        /// </summary>
        /// <param name="e">The drag event arguments</param>
        /// <param name="hitInfo">The hit information about the hit test.</param>
        public void NotifyDragEnter(DragEventArgs e, HitTestResult hitInfo)
        {
            if (_owner.AllowDragAndDrop && hitInfo.Layout != null)
            {
                var unique = e.Data.GetData(typeof(String)) as String;

                // Entering with this control's own dragged item gives None. NotifyDragOver sets
                // the effect again on every move.
                e.Effect = !String.IsNullOrEmpty(unique) && _draggingItem != null && unique == _draggingItem.Unique
                               ? DragDropEffects.None
                               : DragDropEffects.Copy;

                _owner.Refresh();
            }
        }

        /// <summary>
        /// Notifies the controller about a drag over event
        /// </summary>
        /// <param name="e">The drag event arguments</param>
        /// <param name="hitInfo">The hit information about the hit test.</param>
        public void NotifyDragOver(DragEventArgs e, HitTestResult hitInfo)
        {
            if (_owner.AllowDragAndDrop && hitInfo.Layout != null)
            {
                var unique = e.Data.GetData(typeof(String)) as String;

                // Hovering over the dragged item itself allows no drop and hides the indicator.
                if (!String.IsNullOrEmpty(unique) && unique == hitInfo.Layout.Unique)
                {
                    e.Effect = DragDropEffects.None;
                    if (_draggingItem != null) _draggingItem.DragState = DragState.OverMyself;
                    DragIndicatorInformation.ShowIndicatorBesideItem = null;
                    DragIndicatorInformation.DragIndicatorVisible = false;
                }
                else
                {
                    e.Effect = DragDropEffects.Copy;
                    if (_draggingItem != null) _draggingItem.DragState = DragState.OverAllowedDropOther;
                    DragIndicatorInformation.ShowIndicatorBesideItem = hitInfo.Layout;
                    DragIndicatorInformation.DragIndicatorVisible = true;

                    Rectangle hitItemRect = OneCombinedItemViewInfo.GetHitItemRect(hitInfo.Layout);
                    Point pointLeftTop = _owner.PointToClient(new Point(e.X, e.Y));

                    int xShiftFromLeft = pointLeftTop.X - hitItemRect.Left;
                    int xShiftFromRight = hitItemRect.Right - pointLeftTop.X;

                    // Same nearer-half rule as on drop. The drop works the side out again from its
                    // own point rather than reusing this one.
                    DragIndicatorInformation.IndicatorLocation = xShiftFromLeft < xShiftFromRight
                                                                     ? DragIndicatorLocation.Left
                                                                     : DragIndicatorLocation.Right;
                    
                    _owner.Refresh();
                }
            }
        }
        
        /// <summary>
        /// Notifies the controller about give feedback.
        /// </summary>
        /// <param name="e">Give feedback event arguments</param>
        public void NotifyGiveFeedback(GiveFeedbackEventArgs e)
        {
            if (_owner.AllowDragAndDrop)
            {
                // Default cursors must be turned off, or Cursor.Current is overridden. Any effect
                // with Copy shows SizeAll; otherwise No.
                e.UseDefaultCursors = false;
                Cursor.Current = (e.Effect & DragDropEffects.Copy) == DragDropEffects.Copy
                                     ? Cursors.SizeAll
                                     : Cursors.No;
            }
        }

        /// <summary>
        /// Notifies the controller about drag leave event.
        /// </summary>
        public void NotifyDragLeave()
        {
            if (_owner.AllowDragAndDrop)
            {
                // Leaving keeps OverMyself; any other state falls back to None.
                if (_draggingItem != null)
                    _draggingItem.DragState = _draggingItem.DragState == DragState.OverMyself
                                                  ? DragState.OverMyself
                                                  : DragState.None;
                DragIndicatorInformation.DragIndicatorVisible = false;
            }
        }
    }
}
