using System;
using System.Linq;
using System.Windows.Forms;
using SolsaRel.Specialized.Gradient.GradientSelection.BackendDimensions;
using SolsaRel.Specialized.Gradient.GradientSelection.BackendInfos;
using SolsaRel.Specialized.Gradient.GradientSelection.BackendViewInfos;
using SolsaRel.Specialized.Gradient.GradientSelection.Frontend;

namespace SolsaRel.Specialized.Gradient.GradientSelection.BackendBase
{
    /// <summary>
    /// Turns the control's mouse and keyboard input into stop mark states: hover, selection
    /// (shown pressed), dragging a mark along the bar, adding, editing and deleting marks.
    /// </summary>
    internal sealed class HitTestController
    {
        private readonly GradientSelectionControl _owner;
        private BackendStopMarkWrapper _hoverStopMark;
        private BackendStopMarkWrapper _selectedStopMark;
        private BackendStopMarkWrapper _mouseDownStopMark;
        private int _mouseDownX;
        private bool _isDragging;

        public HitTestController(GradientSelectionControl owner)
        {
            _owner = owner;
        }

        public void NotifyMouseMove(HitTestResult hitTestResult)
        {
            if (_mouseDownStopMark != null)
            {
                if (!_isDragging && Math.Abs(hitTestResult.Location.X - _mouseDownX) >= DimensionInfos.DragDelta)
                {
                    _isDragging = true;
                }

                if (_isDragging)
                {
                    _mouseDownStopMark.UnderlyingStopMark.PercentagePosition = toPercentage(hitTestResult.Location.X);
                    _owner.Invalidate();
                    _owner.Update();
                }
                return;
            }

            setHover(hitTestResult.IsOnStopMark() ? hitTestResult.StopMark : null);
        }

        public void NotifyMouseLeave()
        {
            setHover(null);
        }

        public void NotifyMouseDown(HitTestResult hitTestResult, MouseButtons button)
        {
            if (button != MouseButtons.Left || !hitTestResult.IsOnStopMark())
            {
                return;
            }

            select(hitTestResult.StopMark);
            _mouseDownStopMark = hitTestResult.StopMark;
            _mouseDownX = hitTestResult.Location.X;
            _isDragging = false;
        }

        public void NotifyMouseUp(HitTestResult hitTestResult)
        {
            var wasDragging = _isDragging;
            _mouseDownStopMark = null;
            _isDragging = false;

            if (wasDragging)
            {
                _owner.SortStopMarks();
                _owner.Invalidate();
                _owner.NotifyNeedUpdateUI();
            }
        }

        /// <summary>
        /// A right click on a mark deletes it, as long as another mark remains.
        /// </summary>
        public void NotifyMouseClick(HitTestResult hitTestResult, MouseButtons button)
        {
            if (button == MouseButtons.Right && hitTestResult.IsOnStopMark() && _owner.ElementCount > 1)
            {
                if (_selectedStopMark == hitTestResult.StopMark) _selectedStopMark = null;
                if (_hoverStopMark == hitTestResult.StopMark) _hoverStopMark = null;
                _owner.DeleteStopMark(hitTestResult.StopMark);
            }
        }

        /// <summary>
        /// A double click on a mark edits it; on the empty strip below the bar it adds a mark there.
        /// </summary>
        public void NotifyMouseDoubleClick(HitTestResult hitTestResult, MouseButtons button)
        {
            if (button != MouseButtons.Left)
            {
                return;
            }

            if (hitTestResult.IsOnStopMark())
            {
                _owner.EditStopMark(hitTestResult.StopMark);
            }
            else if (hitTestResult.IsOnEmptyStopMarkArea())
            {
                _owner.AddNewStopMark(toPercentage(hitTestResult.Location.X));
            }
        }

        public void KeyboardGoFirst(BackendStopMarkWrapper[] stopMarks)
        {
            select(stopMarks.First());
        }

        public void KeyboardGoLeft(BackendStopMarkWrapper[] stopMarks)
        {
            var index = Array.IndexOf(stopMarks, _selectedStopMark);
            select(stopMarks[index <= 0 ? 0 : index - 1]);
        }

        public void KeyboardGoRight(BackendStopMarkWrapper[] stopMarks)
        {
            var index = Array.IndexOf(stopMarks, _selectedStopMark);
            select(stopMarks[Math.Min(stopMarks.Length - 1, index + 1)]);
        }

        private float toPercentage(int x)
        {
            var width = _owner.Width - DimensionInfos.GradientAreaPaddingLeft - DimensionInfos.GradientAreaPaddingRight;
            return (x - DimensionInfos.GradientAreaPaddingLeft) * 100f / Math.Max(1, width);
        }

        private void setHover(BackendStopMarkWrapper stopMark)
        {
            if (_hoverStopMark == stopMark)
            {
                return;
            }

            if (_hoverStopMark != null) _hoverStopMark.State &= ~StopMarkState.Hover;
            if (stopMark != null) stopMark.State |= StopMarkState.Hover;
            _hoverStopMark = stopMark;
            _owner.Invalidate();
        }

        private void select(BackendStopMarkWrapper stopMark)
        {
            if (_selectedStopMark == stopMark)
            {
                return;
            }

            if (_selectedStopMark != null) _selectedStopMark.State &= ~StopMarkState.Pressed;
            if (stopMark != null) stopMark.State |= StopMarkState.Pressed;
            _selectedStopMark = stopMark;
            _owner.Invalidate();
            _owner.NotifyNeedUpdateUI();
        }
    }
}
