/*
 * Lets the user reorder the top-selection items by dragging one onto another. The owner control
 * forwards its mouse and drag events here together with a HitTestResult. A left press on an item
 * selects it and arms the drag, and moving past a small threshold starts DoDragDrop with the
 * item's Unique string as text. While the cursor is over another item, the controller fills
 * DragIndicatorInformation with the hovered item and the nearer edge. On drop it moves the dragged
 * entry in the caller's array and renumbers every Index. The Index of each wrapper must equal its
 * array position, because the drop uses it to find the dragged entry.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using SolsaRel.Specialized.TabArticle.TopSelection.BackendBase;
using SolsaRel.Specialized.TabArticle.TopSelection.BackendInfos;
using SolsaRel.Specialized.TabArticle.TopSelection.BackendViewInfos;

namespace SolsaRel.Specialized.TabArticle.TopSelection.BackendBase {
    internal sealed class DragAndDropController {
        readonly TopSelectionRootControl _owner;
        /// <summary>
        /// True from a left press on an item until the button is released or the drag starts.
        /// </summary>
        bool _draggingFromGrid = false;
        Point _draggingStartPoint;

        /// <summary>
        /// Set on mouse down and kept through DoDragDrop; NotifyDragDrop clears it.
        /// </summary>
        BackendTabItemWrapper _draggingItem;

        public DragIndicatorInformation DragIndicatorInformation { get; private set; }

        public DragAndDropController(TopSelectionRootControl owner) {
            _owner = owner;

            // Without AllowDrop the owner receives no DragEnter, DragOver or DragDrop events.
            _owner.AllowDrop = true;

            DragIndicatorInformation = new DragIndicatorInformation();
        }

        /// <summary>
        /// Only arms the drag; the selection changes at once, but the drag itself waits for
        /// NotifyMouseMove.
        /// </summary>
        public void NotifyMouseDown(MouseEventArgs e, HitTestResult hitInfo) {
            if(e.Button == MouseButtons.Left) {
                if(hitInfo.Layout != null) {
                    _draggingFromGrid = true;
                    _draggingStartPoint = new Point(e.X, e.Y);
                    _draggingItem = hitInfo.Layout;

                    _owner.SelectItemAt(_draggingItem.Index);

                }
            }
        }

        /// <summary>
        /// The flag is still set only when no drag started, so a plain click hides the indicator
        /// and repaints.
        /// </summary>
        public void NotifyMouseUp(MouseEventArgs e, HitTestResult hitInfo) {
            if(_draggingFromGrid) {
                _draggingFromGrid = false;
                DragIndicatorInformation.DragIndicatorVisible = false;
                _owner.Refresh();
            }
        }

        void startDragging() {
            // Clearing the flag first keeps later mouse moves from starting a second drag.
            _draggingFromGrid = false;

            _draggingItem.DragState = DragState.OverMyself;

            DataObject dragDate = new DataObject(DataFormats.Text, _draggingItem.Unique);

            _owner.DoDragDrop(dragDate, DragDropEffects.Copy);
        }

        public void NotifyMouseMove(MouseEventArgs e, HitTestResult hitInfo) {
            if(_draggingFromGrid) {
                // A drag starts once the cursor moves more than 10 pixels on either axis; pressed
                // at (100,50), a move to (111,50) starts it and (110,50) does not.
                if(Math.Abs(e.X - _draggingStartPoint.X) > 10 || Math.Abs(e.Y - _draggingStartPoint.Y) > 10) {
                    startDragging();
                }
            }
        }

        /// <summary>
        /// infos is replaced with a new array only when the drop lands on a different item; all
        /// state is reset in every case.
        /// </summary>
        public void NotifyDragDrop(DragEventArgs e, HitTestResult hitInfo, ref BackendTabItemWrapper[] infos) {
            if(hitInfo.Layout != null) {
                string draggedUnique = e.Data.GetData(typeof(string)) as string;
                if(_draggingItem != null && !string.IsNullOrEmpty(draggedUnique) && draggedUnique != hitInfo.Layout.Unique) {
                    Rectangle hittedRect = OneCombinedItemViewInfo.GetHitItemRect(hitInfo.Layout);
                    Point clientPoint = _owner.PointToClient(new Point(e.X, e.Y));
                    int leftdistance = clientPoint.X - hittedRect.Left;
                    int rightdistance = hittedRect.Right - clientPoint.X;

                    // The side is taken again from the drop point instead of reusing the last
                    // DragOver value.
                    DragIndicatorInformation.IndicatorLocation = leftdistance < rightdistance ? DragIndicatorLocation.Left : DragIndicatorLocation.Right;

                    var infosLocal = infos.ToList();
                    bool fromRightToLeft = _draggingItem.Index > hitInfo.Layout.Index;
                    // Removing an item to the left of the target shifts the target down by one,
                    // hence -1. With items 0 to 4, dragging 1 onto 3's left edge removes it, and 3
                    // is now at 2; -1+3 gives 2, just before the target. Dragging 3 onto 1 keeps
                    // offset 0, since index 1 does not shift.
                    int plusMinusIndexChanged = fromRightToLeft ? 0 : -1;

                    BackendTabItemWrapper toInsert = infosLocal[_draggingItem.Index];
                    infosLocal.Remove(toInsert);
                    int destinationIndex = (DragIndicatorInformation.IndicatorLocation == DragIndicatorLocation.Left)
                                               ? plusMinusIndexChanged + hitInfo.Layout.Index
                                               : plusMinusIndexChanged + hitInfo.Layout.Index + 1;
                    infosLocal.Insert(destinationIndex, toInsert);

                    // Renumbering keeps each Index equal to its position for the next drag and for
                    // SelectItemAt.
                    for(int i = 0; i < infosLocal.Count; i++) {
                        infosLocal[i].Index = i;
                    }

                    infos = infosLocal.ToArray();

                    _owner.SelectItemAt(destinationIndex);
                }
            }

            DragIndicatorInformation.ShowIndicatorBesideItem = null;
            DragIndicatorInformation.DragIndicatorVisible = false;
            _draggingItem = null;
            _owner.Refresh();
        }

        public void NotifyDragEnter(DragEventArgs e, HitTestResult hitInfo) {
            if(hitInfo.Layout != null) {
                string draggedUnique = e.Data.GetData(typeof(string)) as string;
                // Refuses the drop when the data is the item this controller is dragging,
                // otherwise allows Copy; NotifyDragOver sets the effect again for each hovered
                // item.
                e.Effect = (!string.IsNullOrEmpty(draggedUnique) && _draggingItem != null && draggedUnique == _draggingItem.Unique)
                               ? DragDropEffects.None
                               : DragDropEffects.Copy;
                _owner.Refresh();
            }
        }

        public void NotifyDragOver(DragEventArgs e, HitTestResult hitInfo) {
            if(hitInfo.Layout != null) {
                string draggedUnique = e.Data.GetData(typeof(string)) as string;
                // Hovering over the dragged item itself refuses the drop and hides the indicator.
                if(!string.IsNullOrEmpty(draggedUnique) && draggedUnique == hitInfo.Layout.Unique) {
                    e.Effect = DragDropEffects.None;
                    if(_draggingItem != null)
                        _draggingItem.DragState = DragState.OverMyself;
                    DragIndicatorInformation.ShowIndicatorBesideItem = null;
                    DragIndicatorInformation.DragIndicatorVisible = false;
                } else {
                    e.Effect = DragDropEffects.Copy;
                    if(_draggingItem != null)
                        _draggingItem.DragState = DragState.OverAllowedDropOther;

                    DragIndicatorInformation.ShowIndicatorBesideItem = hitInfo.Layout;
                    DragIndicatorInformation.DragIndicatorVisible = true;
                    Rectangle hittedRect = OneCombinedItemViewInfo.GetHitItemRect(hitInfo.Layout);
                    Point clientPoint = _owner.PointToClient(new Point(e.X, e.Y));
                    int leftdistance = clientPoint.X - hittedRect.Left;
                    int rightdistance = hittedRect.Right - clientPoint.X;

                    // The nearer edge wins: with a rectangle from 100 to 200, X 140 gives
                    // distances 40 and 60, so Left; at exactly 150, the tie gives Right.
                    DragIndicatorInformation.IndicatorLocation = leftdistance < rightdistance ? DragIndicatorLocation.Left : DragIndicatorLocation.Right;

                    _owner.Refresh();
                }
            }
        }

        public void NotifyGiveFeedback(GiveFeedbackEventArgs e) {
            // Default cursors are replaced: SizeAll while Copy is allowed, No otherwise.
            e.UseDefaultCursors = false;
            Cursor.Current = (e.Effect & DragDropEffects.Copy) == DragDropEffects.Copy
                                 ? Cursors.SizeAll
                                 : Cursors.No;
        }

        public void NotifyDragLeave() {
            // OverMyself is kept and any other state goes back to Normal; the indicator is hidden
            // without a repaint.
            if(_draggingItem != null)
                _draggingItem.DragState = _draggingItem.DragState == DragState.OverMyself
                                              ? DragState.OverMyself
                                              : DragState.Normal;
            DragIndicatorInformation.DragIndicatorVisible = false;
        }
    }

    /// <summary>
    /// Where the drop indicator belongs: whether it is visible, beside which item, and on which
    /// side. The controller sets it in NotifyDragOver and clears it on drop, mouse up and drag
    /// leave.
    /// </summary>
    internal sealed class DragIndicatorInformation {
        public bool DragIndicatorVisible { get; set; }

        public BackendTabItemWrapper ShowIndicatorBesideItem { get; set; }

        public DragIndicatorLocation IndicatorLocation { get; set; }
    }
}
