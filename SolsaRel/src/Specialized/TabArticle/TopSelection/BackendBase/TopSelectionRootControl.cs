/*
 * Draws a horizontal row of tab header items followed by a "+" button, and turns mouse, keyboard,
 * focus and drag input into selection changes, plus clicks and drag-and-drop. The items are held
 * in the _infos array of BackendTabItemWrapper objects, whose Index must match their array
 * position. The add and remove methods rebuild that array, change Width by one layout block per
 * item, and then ask the parent CombinedTopSelectionSelectionControl to reposition. Each mouse and
 * drag event first runs OneCombinedItemViewInfo.HitTest on the current items. The result goes to
 * the HitTestController, which owns selection and whose events this control raises again with
 * itself as sender, or to the DragAndDropController.
 */
namespace SolsaRel.Specialized.TabArticle.TopSelection.BackendBase
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;
    using SolsaRel.General;
    using SolsaRel.Skinning;
    using SolsaRel.Specialized.TabArticle.TopSelection.BackendDimensions;
    using SolsaRel.Specialized.TabArticle.TopSelection.BackendInfos;
    using SolsaRel.Specialized.TabArticle.TopSelection.BackendPainters;
    using SolsaRel.Specialized.TabArticle.TopSelection.BackendViewInfos;
    using SolsaRel.Specialized.TabArticle.TopSelection.Configuration;
    using SolsaRel.Specialized.TabArticle.TopSelection.Frontend;
    using SolsaRel.Skinning.CustomScrollable;

    /// <summary>
    /// Hidden from the designer toolbox and opened in code view. It is meant to be created in code
    /// as the child of a CombinedTopSelectionSelectionControl that is also a MyScrollableControl,
    /// because the add, remove and scroll methods cast Parent to those types.
    /// </summary>
    [ToolboxItem(false)]
    [DesignerCategory("Code")]
    public class TopSelectionRootControl : Control
    {
        #region Konstanten
        /// <summary>
        /// WM_SETFOCUS
        /// </summary>
        private const int WMSetfocus = 0x7;

        #endregion

        #region Nicht-Serialisierte Felder
        /// <summary>
        /// Steuert den Hit-Test.
        /// </summary>
        private readonly HitTestController _hitTestController;

        /// <summary>
        /// Steuert das Drag-And-Drop
        /// </summary>
        private readonly DragAndDropController _dragAndDropController;

        #endregion

        #region Property Backing Field

        /// <summary>
        /// Wrappers in display order, null until the first AddItem or AddItems call; after removals
        /// it can be an empty array rather than null. Each wrapper's Index equals its position,
        /// which renumberInfos restores after every removal.
        /// </summary>
        private BackendTabItemWrapper[] _infos;

        /// <summary>
        /// Hover state of the "+" button, switched between None and Hover by OnMouseMove and passed
        /// to PlusPainter in OnPaint.
        /// </summary>
        private ItemState _plusState = ItemState.None;

        #endregion

        #region Events

        /// <summary>
        /// Wird geworfen wenn der Text-Tab-Bild-Editor auf das “+” geklickt wird.
        /// </summary>
        public event EventHandler PlusClick;

        /// <summary>
        /// Falls ein Header-Element der CombinedTabsBar mit der rechten Maustaste geklickt wird.
        /// </summary>
        public event EventHandler<RightClickOnItemEventArgs> RightClickOnItem;

        /// <summary>
        /// Falls das aktuell selektierte Header-Item geändert wird.
        /// </summary>
        public event EventHandler<SelectedTabItemChangingEventArgs> SelectedHeaderItemChanging;

        /// <summary>
        /// Falls das aktuell selektierte HeaderItem geändert wurde.
        /// </summary>
        public event EventHandler<SelectedTabItemChangedEventArgs> SelectedHeaderItemChanged;

        #endregion

        #region Construction and Destruction

        /// <summary>
        /// Konstruiert eine <see cref="TopSelectionRootControl"/>.
        /// </summary>
        public TopSelectionRootControl()
            : base()
        {

            // All setup, including creation of both controllers, happens only at run time; in
            // design mode the controllers stay null and OnPaint and OnPaintBackground skip their
            // custom drawing.
            if (!DesignModeHelper.IsDesignMode)
            {
                // Styles:
                DoubleBuffered = true;
                // With AllPaintingInWmPaint and OptimizedDoubleBuffer, background and foreground
                // are both drawn in WM_PAINT into one buffer; ResizeRedraw repaints the whole
                // control whenever Width changes in AddItem or RemoveItemAt.
                SetStyle(ControlStyles.AllPaintingInWmPaint, true);
                SetStyle(ControlStyles.ResizeRedraw, true);
                SetStyle(ControlStyles.UserPaint, true);
                SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
                // StandardDoubleClick is off, so a quick second click arrives as another
                // OnMouseClick rather than a double-click.
                SetStyle(ControlStyles.StandardDoubleClick, false);
                SetStyle(ControlStyles.StandardClick, true);

                // Enabled und selectable und visible:
                Enabled = true;
                Visible = true;
                // Selectable and TabStop let the control take keyboard focus, which OnKeyDown
                // needs to receive the arrow, Home and End keys.
                SetStyle(ControlStyles.Selectable, true);
                TabStop = true;

                // style update notification:
                UpdateStyles();

                // sicherstellen, dass keine Exception im Konstruktor kommt falls das File nicht gefunden wurde:
                EmptyText = "…";

                // The controllers receive this control and must exist before any input arrives,
                // because every mouse, drag and key override calls them without a null check.
                _dragAndDropController = new DragAndDropController(this);
                _hitTestController = new HitTestController(this);

                // The three subscriptions raise the HitTestController's selection and right-click
                // events again as this control's own events, with this as sender and the original
                // args unchanged, so outside code never sees the controller.
                _hitTestController.SelectedTabChanging +=
                    (sender, args) =>
                    {
                        // Copying the delegate to a local first keeps a handler that unsubscribes
                        // between the null check and the call from causing a null invocation.
                        var handler = SelectedHeaderItemChanging;
                        if (handler != null)
                        {
                            handler(this, args);
                        }
                    };

                _hitTestController.RightClickOnItem +=
                   (sender, args) =>
                   {
                       var handler = RightClickOnItem;
                       if (handler != null)
                       {
                           handler(this, args);
                       }
                   };

                _hitTestController.SelectedTabChanged +=
                   (sender, args) =>
                   {
                       var handler = SelectedHeaderItemChanged;
                       if (handler != null)
                       {
                           handler(this, args);
                       }
                   };

            }//if
        }//TopSelectionRootControl()
        #endregion

        #region Protected Methods

        /// <summary>
        /// WndProc
        /// </summary>
        /// <param name="m">Message</param>
        protected override void WndProc(ref Message m)
        {

            // Fokus-Nachricht, also Steuerung selektieren:
            if (m.Msg == WMSetfocus)
            {
                // select this control.
                Select();

                // consume this message.
                m.Result = IntPtr.Zero;
                // Returning here keeps base.WndProc from doing its default WM_SETFOCUS handling;
                // focus arriving by any route goes through Select() instead.
                return;
            }//if

            // Standardverhalten:
            base.WndProc(ref m);
        }//WndProc(Message)

        /// <summary>
        /// Wird geworfen falls das Aussehen der Steuerung neu bearbeitet werden soll.
        /// </summary>
        public event EventHandler NeedUpdateUI;

        /// <summary>
        /// Raises NeedUpdateUI with empty args; it is internal, so only code in the same assembly
        /// can request a UI refresh through it.
        /// </summary>
        internal void NotifyNeedUpdateUI()
        {
            var handler = NeedUpdateUI;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }//NotifyNeedUpdateUI()

        /// <summary>
        /// Process Cmd Key
        /// </summary>
        /// <param name="msg">Message</param>
        /// <param name="keyData">Key-Data</param>
        /// <returns>Handled</returns>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // KeyDown-Event absetzen:
            var keyArgs = new KeyEventArgs(keyData);
            // Left, Right, Home and End are treated as command or navigation keys and may be
            // consumed before a normal KeyDown, so they are routed through OnKeyDown here first.
            OnKeyDown(keyArgs);
            // OnKeyDown sets Handled only for navigation keys with more than one item; in that
            // case the key stops here, otherwise normal processing continues.
            if (keyArgs.Handled)
                return true;

            // Standardverhalten:
            return base.ProcessCmdKey(ref msg, keyData);
        }//ProcessCmdKey()

        #endregion

        #region Properties

        /// <summary>
        /// Der Text der angezeigt wird falls es keine Items gibt
        /// </summary>
        public string EmptyText { get; set; }

        /// <summary>
        /// Number of wrappers, or 0 when no items have ever been added; the index bounds checks
        /// rely on this instead of touching _infos directly.
        /// </summary>
        public int ItemCount
        {
            get
            {
                if (this._infos != null)
                {
                    return this._infos.Length;
                }

                return 0;
            }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Returns the underlying infos in display order as a new array; before any add it returns
        /// null, after removing every item it returns an empty array.
        /// </summary>
        public BaseTabItemInfo[] GetItems()
        {
            if ((this._infos != null))
            {
                return this._infos
                    .Select(i => i.UnderlyingInfo)
                    .ToArray();
            }

            return null;
        }

        public BaseTabItemInfo GetSelectedHeaderItem()
        {
            if (this._infos == null)
            {
                return null;
            }

            // The first wrapper with the Selected flag wins; SelectItemAt clears the flag on every
            // other item, so normally at most one is set.
            BackendTabItemWrapper result = this._infos
                .FirstOrDefault(l => l.State.HasFlag(ItemState.Selected));

            if (result != null)
            {
                return result.UnderlyingInfo;
            }
            return null;
        }

        /// <summary>
        /// Out-of-range indexes, including any index while no items exist, give null instead of
        /// throwing.
        /// </summary>
        public BaseTabItemInfo GetHeaderItemAt(int index)
        {
            if (index < 0 || index >= this.ItemCount)
            {
                return null;
            }

            return this._infos[index].UnderlyingInfo;
        }

        /// <summary>
        /// Swaps the info inside the existing wrapper, so Index and State such as Selected are
        /// kept. Only that item's rectangle is invalidated, and Update() repaints it at once
        /// instead of waiting for the next paint cycle.
        /// </summary>
        public void UpdateHeaderItemAt(int index, BaseTabItemInfo info)
        {
            if (index < 0 || index >= this.ItemCount)
            {
                return;
            }

            var itemAtIndex = this._infos[index];
            itemAtIndex.UnderlyingInfo = info;

            Invalidate(OneCombinedItemViewInfo.GetHitItemRect(itemAtIndex));
            Update();
        }

        /// <summary>
        /// Does not replace anything; it repaints the item that holds this exact info object.
        /// _infos must already exist. Lookup is by reference, so an equal but different object is
        /// not found, and then the whole control is invalidated.
        /// </summary>
        public void UpdateHeaderItem(BaseTabItemInfo info)
        {
            if (info == null)
            {
                return;
            }

            var itemWrapper = this._infos.FirstOrDefault(i => ReferenceEquals(i.UnderlyingInfo, info));

            if (itemWrapper == null)
            {
                Invalidate();
            }
            else
            {
                Invalidate(OneCombinedItemViewInfo.GetHitItemRect(itemWrapper));
            }

            Update();
        }

        /// <summary>
        /// Removes every item whose underlying info is this exact reference. The loop walks the
        /// array as it was when the loop began, while RemoveItemAt replaces _infos. Because
        /// renumberInfos updates Index on the same wrapper objects, wrapper.Index is still the
        /// current position for later matches.
        /// </summary>
        public void DeleteItem(BaseTabItemInfo item)
        {
            if (item == null || _infos == null)
            {
                return;
            }

            foreach (BackendTabItemWrapper wrapper in _infos)
            {
                if (ReferenceEquals(wrapper.UnderlyingInfo, item))
                {
                    RemoveItemAt(wrapper.Index);
                }
            }
        }

        /// <summary>
        /// Silently ignores out-of-range indexes. The removal and reselection run inside a
        /// ControlRedrawPauser scope; the parent is notified only after that scope is disposed.
        /// </summary>
        public void RemoveItemAt(int index)
        {
            if (index < 0 || index >= ItemCount)
            {
                return;
            }

            using (var pauser = new ControlRedrawPauser(this, true))
            {
                // The array is copied to a list, shortened and copied back, so _infos always
                // points to a new array after a removal.
                var itemsList = this._infos.ToList();
                itemsList.RemoveAt(index);
                this._infos = itemsList.ToArray();

                // Indexes must be compacted before reselecting: after removing index 1 of [0,1,2]
                // the last item would still claim Index 2 in an array of length 2.
                renumberInfos();

                // Mirrors AddItem: one layout block always goes away, and the 12-pixel gap only
                // while items remain. For example, going from 3 items to 2 removes block + 12, and
                // from 1 to 0 removes just block.
                Width -= DimensionInfos.OneLayoutBlockWidth;
                if (this._infos.Length > 0)
                {
                    Width -= 12;
                }

                // After clearing the selection, the left neighbour of the removed item is
                // selected. Removing index 3 selects index 2; removing index 0 selects the new
                // first item, and SelectFirst does nothing when the list is now empty.
                _hitTestController.RemoveSelection();
                if (index > 0)
                {
                    SelectItemAt(index - 1);
                }
                else
                {
                    SelectFirst();
                }
            }//using

            // Requires Parent to be a CombinedTopSelectionSelectionControl; it then repositions
            // and redraws for the new item count.
            CombinedTopSelectionSelectionControl _parentControl =
                this.Parent as CombinedTopSelectionSelectionControl;
            _parentControl.CheckRepositionRedrawChildAfterCountChange();
        }//RemoveItemAt()

        /// <summary>
        /// Sets each wrapper's Index to its array position; DeleteItem, the drag indicator and
        /// HitTestHelper's x positions all assume the two agree.
        /// </summary>
        private void renumberInfos()
        {
            if ((this._infos != null))
            {
                for (int i = 0; i < this._infos.Length; i++)
                {
                    this._infos[i].Index = i;
                }
            }
        }//renumberInfos()

        public void RemoveSelection()
        {
            _hitTestController.RemoveSelection();
        }

        /// <summary>
        /// Selects an item as if it had been left-clicked, through the HitTestController's click
        /// path. _infos must not be null.
        /// </summary>
        public void SelectItemAt(int index)
        {
            // An index outside the array gives a hit result with a null Layout, like a click that
            // hits no item.
            HitTestResult hitTestResult = new HitTestResult()
            {
                Layout = (index >= 0 && index < this._infos.Length
                              ? this._infos[index]
                              : null)
            };

            // The location is passed as null because there is no real mouse position for this
            // programmatic click.
            _hitTestController.NotifyMouseClick(hitTestResult,
                                                MouseButtons.Left,
                                                null);

            // Clears Selected on every other wrapper, so at most the requested item keeps the
            // flag, whatever state the controller left behind.
            for (int tmpIndex = 0; tmpIndex < this._infos.Length; tmpIndex++)
            {
                if (tmpIndex != index)
                {
                    this._infos[tmpIndex].State &= ~ItemState.Selected;
                }
            }
        }//SelectItemAt()

        /// <summary>
        /// Appends one item to the existing items. Width grows by one layout block, plus a 12-pixel
        /// gap when items already exist. With block = 100, the first item adds 100 and each later
        /// item adds 112.
        /// </summary>
        public void AddItem(BaseTabItemInfo info)
        {

            // imn neuer Writing-Mode besteht ein Item aus Plus, Label und zwei Trennlinien.
            // dazu kommen die vertikalen Abstände:
            Width = (Width + DimensionInfos.OneLayoutBlockWidth
                        + ((this.ItemCount > 0) ? 12 : 0));

            // Index takes ItemCount before the append, which is exactly the new item's position in
            // the array.
            BackendTabItemWrapper newInfo =
                new BackendTabItemWrapper()
                {
                    UnderlyingInfo = info,
                    Index = this.ItemCount,
                    State = ItemState.None,
                    Tag = null
                };

            // Covers the first call, when _infos is still null, by starting from an empty array.
            var _list = (this._infos ?? new BackendTabItemWrapper[0]).ToList();
            _list.Add(newInfo);
            this._infos = _list.ToArray();

            // Like RemoveItemAt, this requires the parent to be a
            // CombinedTopSelectionSelectionControl so it can reposition after the count change.
            CombinedTopSelectionSelectionControl _parentControl =
                this.Parent as CombinedTopSelectionSelectionControl;
            _parentControl.CheckRepositionRedrawChildAfterCountChange();

        }//AddItem()

        /// <summary>
        /// Replaces all current items rather than appending, and sets Width absolutely: n blocks,
        /// n-1 gaps of 12, then 8 + 7 + PlusWidth + 8. For n = 3, block = 100 and PlusWidth = 16,
        /// that is 300 + 24 + 39 = 363. infos must not be null.
        /// </summary>
        public void AddItems(BaseTabItemInfo[] infos)
        {

            // imn neuer Writing-Mode besteht ein Item aus Plus, Label und zwei Trennlinien.
            // dazu kommen die vertikalen Abstände:
            Width = (infos.Length * DimensionInfos.OneLayoutBlockWidth)
                        + ((infos.Length - 1) * 12)
                        + 8 + 7 + ImageInfos.PlusWidth + 8;

            // The new wrappers are numbered 0..n-1 in input order, all unselected, so no item is
            // selected after this call.
            List<BackendTabItemWrapper> newInfos = new List<BackendTabItemWrapper>();

            int index = 0;
            foreach (var info in infos)
            {
                BackendTabItemWrapper newInfo =
                    new BackendTabItemWrapper()
                    {
                        UnderlyingInfo = info,
                        Index = index,
                        State = ItemState.None,
                        Tag = null
                    };

                newInfos.Add(newInfo);

                index++;
            }//foreach

            this._infos = newInfos.ToArray();

            CombinedTopSelectionSelectionControl _parentControl =
                this.Parent as CombinedTopSelectionSelectionControl;
            _parentControl.CheckRepositionRedrawChildAfterCountChange();
        }//AddItems()
        #endregion

        #region Zeichnen
        /// <summary>
        /// On Paint Background
        /// </summary>
        /// <param name="args">Paint Event Arguments</param>
        protected override void OnPaintBackground(PaintEventArgs args)
        {
            // The base background is drawn first, then the clip area is filled with the skin's
            // background colour.
            base.OnPaintBackground(args);

            if ((!DesignModeHelper.IsDesignMode))
            {
                args.Graphics.FillRectangle(SkinHelper.GetUntranslatedBrush(SkinHelper.TextTabsImageEditingDimensions.BackColor),
                                            args.ClipRectangle);
            }
        }//OnPaintBackground()

        /// <summary>
        /// Zeichnet das Control.
        /// </summary>
        /// <param name="e">Paint-Event-Args</param>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            if ((!DesignModeHelper.IsDesignMode))
            {
                // adjustClipRectangle currently returns its input unchanged.
                Rectangle _clipRectangle = adjustClipRectangle(e.ClipRectangle);

                // HitTestHelper maps the clip rectangle to the item indexes it covers, so a
                // partial repaint draws only those items.
                IEnumerable<int> indexes =
                    HitTestHelper.GetCombinedItemIndexesInRect(_clipRectangle, this.ItemCount);

                // wir zeichnen die geforderten Items:
                foreach (int index in indexes)
                {
                    // The checks skip indexes the helper returns beyond the current array, for
                    // example while _infos is null or has just shrunk.
                    if ((_infos != null) && (_infos.Length > 0))
                    {
                        if (index < _infos.Length)
                        {
                            BackendTabItemWrapper info = _infos[index];

                            // Each item is drawn at its x start from HitTestHelper, the same
                            // source the hit testing uses; EmptyText is handed to the painter for
                            // display.
                            OneHeaderItemPainter.Paint(e.Graphics,
                                                  info,
                                                  HitTestHelper.GetCombinedItemStartX(index)
                                                  , this.EmptyText);
                        }//if
                    }//if
                }

                // wir zeichnen das Plus:
                Rectangle plusRect = GetPlusRect();
                // The plus sits at the right edge from GetPlusRect and is drawn only when the
                // repaint area touches it, using the hover state kept by OnMouseMove.
                if (_clipRectangle.IntersectsWith(plusRect))
                {
                    PlusPainter.Paint(e.Graphics, _plusState, plusRect.Left, Height);
                }//if

                // wir zeichnen ggf. den Drag-Indicator:
                if (_dragAndDropController.DragIndicatorInformation.DragIndicatorVisible)
                {
                    // The indicator x is derived from the start x of the item it sits beside, so
                    // that item's Index must be current.
                    int indexOfDragIndicator = HitTestHelper.GetCombinedItemStartX(
                        _dragAndDropController.DragIndicatorInformation.ShowIndicatorBesideItem.Index);

                    // linke Kante?
                    if (_dragAndDropController.DragIndicatorInformation.IndicatorLocation == DragIndicatorLocation.Left)
                    {
                        // Left side: 2 pixels before the item start. Right side: at start + block
                        // width - 1. With start 200 and block 100, that is 198 or 299.
                        indexOfDragIndicator = indexOfDragIndicator - 2;
                    }
                    else // rechte Kante:
                    {
                        indexOfDragIndicator = indexOfDragIndicator + DimensionInfos.OneLayoutBlockWidth - 1;
                    }//if

                    DragIndicatorPainter.Paint(e.Graphics, indexOfDragIndicator, Height);

                }//if
            }//if
        }//OnPaint()

        /// <summary>
        /// Hook between the paint clip rectangle and the index lookup; it returns the rectangle as
        /// is.
        /// </summary>
        private Rectangle adjustClipRectangle(Rectangle clipRectangle)
        {
            return clipRectangle;
        }//adjustClipRectangle()
        #endregion

        #region Scrollen
        /// <summary>
        /// Reads the parent's horizontal scroll offset; Parent must be a MyScrollableControl.
        /// </summary>
        public int GetXScrollPosition()
        {
            return (this.Parent as MyScrollableControl).AutoScrollPositionX;
        }//GetXScrollPosition()

        /// <summary>
        /// Moves the parent's AutoScrollPositionX to posX through an animated Transition instead of
        /// setting it directly.
        /// </summary>
        public void SetXScrollPosition(int posX)
        {
            // Transition animiert das:
            Transitions.Transition _trans = new Transitions.Transition(
                new Transitions.TransitionType_Acceleration(150));

            // The property is named by string, so the parent must expose a public
            // AutoScrollPositionX that the Transitions library can set.
            _trans.add(this.Parent, "AutoScrollPositionX", posX);
            _trans.run();
        }//SetScrollPosition()

        #endregion

        #region Drag-And-Drop
        /// <summary>
        /// On DragDrop.
        /// </summary>
        /// <param name="e">Event-Args.</param>
        protected override void OnDragDrop(DragEventArgs e)
        {
            // Drag event coordinates are in screen space, so each drag handler converts them with
            // PointToClient before hit testing.
            base.OnDragDrop(e);

            // wer ist zuständig?
            Point _clientPoint = PointToClient(new Point(e.X, e.Y));
            // _infos is passed by reference, so the drag-and-drop controller can replace the item
            // array as the result of a drop.
            var _hitTestResult = OneCombinedItemViewInfo.HitTest(_clientPoint, this._infos, this.ClientSize);

            // Controller zuständig:
            _dragAndDropController.NotifyDragDrop(e, _hitTestResult, ref _infos);
        }//OnDragDrop()

        /// <summary>
        /// Nach einem Draggen über deser Steuerung.
        /// </summary>
        /// <param name="e">Event-Args</param>
        protected override void OnDragEnter(DragEventArgs e)
        {
            // Standardverhalten:
            base.OnDragEnter(e);

            Point _clientPoint = PointToClient(new Point(e.X, e.Y));
            // Only the enter hit result is passed on; whether the drag is accepted is decided by
            // the controller through the event args.
            var _hitTestResult = OneCombinedItemViewInfo.HitTest(_clientPoint, this._infos, this.ClientSize);

            // Drag-and-Drop-Controller ist zuständig:
            _dragAndDropController.NotifyDragEnter(e, _hitTestResult);
        }//OnDragEnter()

        /// <summary>
        /// Während dem Draggen um Maus:
        /// </summary>
        /// <param name="e">Event-Args.</param>
        protected override void OnDragOver(DragEventArgs e)
        {
            base.OnDragOver(e);

            Point _clientPoint = PointToClient(new Point(e.X, e.Y));
            // Called repeatedly while dragging; the controller gets a fresh hit result each time.
            var _hitTestResult = OneCombinedItemViewInfo.HitTest(_clientPoint, this._infos, this.ClientSize);

            // Controller ist zuständig:
            _dragAndDropController.NotifyDragOver(e, _hitTestResult);
        }//OnDragOver()

        /// <summary>
        /// Zum Feedback.
        /// </summary>
        /// <param name="e">Event-Args.</param>
        protected override void OnGiveFeedback(GiveFeedbackEventArgs e)
        {
            // Cursor feedback during a drag initiated here is left entirely to the controller.
            base.OnGiveFeedback(e);

            // Controller ist zuständig:
            _dragAndDropController.NotifyGiveFeedback(e);
        }//OnGiveFeedback()

        /// <summary>
        /// Falls ein Drag-EndTabOperation die Steuerung verlässt.
        /// </summary>
        /// <param name="e">Event-Args.</param>
        protected override void OnDragLeave(EventArgs e)
        {
            // Lets the controller reset its drag state once the pointer leaves during a drag.
            base.OnDragLeave(e);

            // Drag-And-Drop-Controller ist zuständig:
            _dragAndDropController.NotifyDragLeave();
        }//OnDragLeave()

        #endregion

        #region HitTest

        /// <summary>
        /// Oder Maus-Bewegung:
        /// </summary>
        /// <param name="e">Event-Args.</param>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            // Mouse event locations are already in client coordinates, unlike drag events, so no
            // conversion is needed.
            var _hitTestResult = OneCombinedItemViewInfo.HitTest(
                e.Location, this._infos, this.ClientSize
                );

            // The plus hover state is updated before the controllers run; this method itself does
            // not invalidate.
            this._plusState = _hitTestResult.OverPlus ? ItemState.Hover : ItemState.None;

            // Wird vom Hit-Test-Controller verarbeitet:
            _hitTestController.NotifyMouseMove(_hitTestResult);

            // Wird vom Drag-And-Drop-Controller verarbeitet:
            _dragAndDropController.NotifyMouseMove(e, _hitTestResult);
        }//OnMouseMove()

        /// <summary>
        /// On Mouse Leave.
        /// </summary>
        /// <param name="e">Event-Args.</param>
        protected override void OnMouseLeave(EventArgs e)
        {
            // Lets the controller clear hover state when the pointer leaves the control.
            base.OnMouseLeave(e);

            // Wird vom Hit-Test-Controller verarbeitet:
            _hitTestController.NotifyMouseLeave();
        }//OnMouseLeave()

        /// <summary>
        /// OnMouseDown.
        /// </summary>
        /// <param name="e">Event-Args.</param>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            // The drag-and-drop controller sees mouse down and up to recognise the start of a
            // drag; selection is handled on click, not on down.
            var _hitTestResult = OneCombinedItemViewInfo.HitTest(
                e.Location, this._infos, this.ClientSize
               );

            // Wird vom Drag-And-Drop-Controller verarbeitet:
            _dragAndDropController.NotifyMouseDown(e, _hitTestResult);
        }//OnMouseDown()

        /// <summary>
        /// On Mouse Up.
        /// </summary>
        /// <param name="e">Event-Args.</param>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);

            var _hitTestResult = OneCombinedItemViewInfo.HitTest(
                e.Location, this._infos, this.ClientSize
               );

            // Wird vom Drag-And-Drop-Controller verarbeitet:
            _dragAndDropController.NotifyMouseUp(e, _hitTestResult);
        }//OnMouseUp()

        /// <summary>
        /// On Mouse Click.
        /// </summary>
        /// <param name="e">Event-Args.</param>
        protected override void OnMouseClick(MouseEventArgs e)
        {
            // Left clicks take selection and focus before the hit test; other buttons, such as a
            // right click on an item, go to the controller without changing focus.
            base.OnMouseClick(e);
            
            // if required, select and focus
            if (e.Button == MouseButtons.Left)
            {
                Select();
                Focus();
            }//if

            // The hit test is taken after focusing and passed on with the real button and
            // location, unlike the synthetic click in SelectItemAt.
            var _hitTestResult
                = OneCombinedItemViewInfo.HitTest(e.Location, this._infos, this.ClientSize);

            // Wird vom Hit-Test-Controller verarbeitet:
            _hitTestController.NotifyMouseClick(_hitTestResult, e.Button, e.Location);

            // ein Plus-Event, falls Plus geklickt wird:
            if (_hitTestResult.OverPlus && (e.Button == MouseButtons.Left))
            {
                // PlusClick fires only for a left click over the plus, after the controller has
                // already processed the same click.
                var handler = PlusClick;
                if (handler != null)
                {
                    handler(this, EventArgs.Empty);
                }
            }//if
        }//OnMouseClick()
        #endregion

        #region Tastatur-Verarbeitung

        /// <summary>
        /// On Key Down.
        /// </summary>
        /// <param name="e">Event-Args</param>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Standardverhalten:
            base.OnKeyDown(e);

            // Navigation keys are ignored with fewer than two items; only handled keys set
            // Handled, which ProcessCmdKey uses to stop further processing.
            if (ItemCount > 1)
            {
                // Pfeil nach links?
                if (e.KeyCode == Keys.Left)
                {
                    _hitTestController.KeyboardGoLeft(this._infos);
                    e.Handled = true;
                }//if
                else if (e.KeyCode == Keys.Right)
                {
                    _hitTestController.KeyboardGoRight(this._infos);
                    e.Handled = true;
                }//if

                else if (e.KeyCode == Keys.Home)
                {
                    _hitTestController.KeyboardGoFirst(this._infos);
                    e.Handled = true;
                }//if
                else if (e.KeyCode == Keys.End)
                {
                    _hitTestController.KeyboardGoLast(this._infos);
                    e.Handled = true;
                }//if
            }//if
        }//OnKeyDown()

        /// <summary>
        /// Selects the first item through the controller's Home-key logic; does nothing when there
        /// are no items.
        /// </summary>
        public void SelectFirst()
        {
            if ((this._infos != null) && (this._infos.Length > 0))
            {
                _hitTestController.KeyboardGoFirst(this._infos);
            }
        }//SelectFirst()

        /// <summary>
        /// Selects the last item through the controller's End-key logic; does nothing when there
        /// are no items.
        /// </summary>
        public void SelectLast()
        {
            if ((this._infos != null) && (this._infos.Length > 0))
            {
                _hitTestController.KeyboardGoLast(this._infos);
            }
        }//SelectLast()
        #endregion

        #region InfoRects
        /// <summary>
        /// Liefert das Rechteck des “+”-Zeichens.
        /// </summary>
        /// <returns>Rechteck des “+”-Zeichens</returns>
        public Rectangle GetPlusRect()
        {
            // Right-aligned 8 pixels from the edge and vertically centred; with Width 363, Height
            // 30 and a 16x16 plus the rectangle is (339, 7, 16, 16). OnPaint and the hit test take
            // the plus position from here.
            Rectangle result = new Rectangle(
                this.Width - 8 - ImageInfos.PlusWidth,
                (this.Height - ImageInfos.PlusHeight) / 2,
                ImageInfos.PlusWidth,
                ImageInfos.PlusHeight
                );

            return result;
        }//GetPlusRect()
        #endregion
    }//class
}//namespace
