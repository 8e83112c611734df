/*
 * A scrollable header strip that wraps one TopSelectionRootControl as its only child and passes
 * item management through to it. The child is created lazily by ensureChildControl, and every
 * public member calls that first, so any member can be used before the control is shown. The
 * child's events are raised again from this control with this control as the sender. The height,
 * back color and size limits are fixed by overridden or hidden properties that ignore the values
 * assigned to them. Three event argument classes carry the selection change, the pending change
 * and the right click.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using SolsaRel.Skinning;
using SolsaRel.Skinning.CustomScrollable;
using SolsaRel.Specialized.HeaderArticle.TopSelection.BackendBase;
using SolsaRel.Specialized.HeaderArticle.TopSelection.BackendDimensions;
using SolsaRel.Specialized.HeaderArticle.TopSelection.Configuration;

namespace SolsaRel.Specialized.HeaderArticle.TopSelection.Frontend
{
    public class CombinedTopSelectionSelectionControl : MyScrollableControl
    {
        public static Size GetContentImageDimensions()
        {
            // Static, so callers can size content images before any instance exists.
            return ImageInfos.LayoutInhaltSize;
        }
        public CombinedTopSelectionSelectionControl()
        {
            // Outside design mode the control paints itself double buffered. With
            // StandardDoubleClick off, a double click raises no DoubleClick event.
            if (!DesignModeHelper.IsDesignMode) // Designer crashed bei DoubleBuffered und UserPaint auf der Form
            {
                DoubleBuffered = true;

                SetStyle(
                    ControlStyles.AllPaintingInWmPaint |
                    ControlStyles.ResizeRedraw |
                    ControlStyles.UserPaint |
                    ControlStyles.OptimizedDoubleBuffer,
                    true);
                SetStyle(ControlStyles.StandardDoubleClick, false);
                SetStyle(ControlStyles.StandardClick, true);
                SetStyle(ControlStyles.Selectable, true);
                UpdateStyles();
                Enabled = true;
                Visible = true;
                TabStop = true;
            }
            // This assignment goes through the hidden Height below, so it stores
            // OuterControlTotalHeight whatever value is written.
            Height = DimensionInfos.OuterControlTotalHeight;
            BackColor = SkinHelper.TextTabsImageEditingDimensions.BackColor;
        }


        public event EventHandler PlusClick;
        
        public event EventHandler<RightClickOnItemEventArgs> RightClickOnItem;
        /// <summary>
        /// Kann den Klick verbieten. Muss der Tab gewechselt werden soll,
        /// ist insbesondere von Bedeutung, wenn das eine Element
        /// geändert ist, wird nach OK gefragt.
        /// MouseButtons zu Unterscheidung für Knopf links und rechts (rechts darf nicht bewegt werden)
        /// </summary>
        public event EventHandler<SelectedHeaderItemChangingEventArgs> SelectedHeaderItemChanging;
        /// <summary>
        /// Tab wurde wirklich geändert.
        /// </summary>
        public event EventHandler<SelectedHeaderItemChangedEventArgs> SelectedHeaderItemChanged;  
        
        /// <summary>
        /// Focuses this control and then the inner root control. ensureChildControl has to run
        /// before Controls[0] is used, because Controls is empty until the child is created.
        /// </summary>
        public void SelectAndFocus()
        {
            Select();
            Focus();

            ensureChildControl();
            Controls[0].Select();
            Controls[0].Focus();
        }

        #region ControlLayout

        protected override Padding DefaultMargin
        {
            get
            {
                return new Padding(0, 0, 0, 0);
            }
        }

        /// <summary>
        /// Ein Item anhängen im UI-Thread.
        /// </summary>
        /// <param name="info"></param>
        public void AddItem(BaseHeaderItemInfo info)
        {
            ensureChildControl();
            // The cast assumes Controls[0] is the TopSelectionRootControl. If another control were
            // added ahead of it, this and every other cast here would throw InvalidCastException.
            TopSelectionRootControl controller = (TopSelectionRootControl)Controls[0];
            controller.AddItem(info);
            // A newly appended item becomes the selected one.
            controller.SelectLast();
        }

        // we use 'params' only in this method not in Add, so that we can determine
        // if the Add method has been called in order to throw an exception
        public void AddItems(params BaseHeaderItemInfo[] infos)
        {
            // ItemCount also creates the child if needed. AddItems is allowed only while the strip
            // is empty. For example, AddItem(a) followed by AddItems(b, c) throws, because
            // ItemCount is 1.
            if (ItemCount > 0)
            {
                throw new Exception("AddItems für das Header-Auswahl-Control darf nur einmal aufgerufen werden.");
            }
            
            ensureChildControl();
            TopSelectionRootControl controller = (TopSelectionRootControl) Controls[0];
            controller.AddItems(infos);
            // After a bulk add the first item is selected, whereas AddItem selects the last.
            controller.SelectFirst();
        }

        public int ItemCount
        {
            get
            {
                ensureChildControl();
                return ((TopSelectionRootControl)Controls[0]).ItemCount;
            }
        }

        public BaseHeaderItemInfo[] GetItems()
        {
            ensureChildControl();
            return ((TopSelectionRootControl)Controls[0]).GetItems();
        }

        public BaseHeaderItemInfo GetSelectedHeaderItem()
        {
            ensureChildControl();
            return ((TopSelectionRootControl) Controls[0]).GetSelectedHeaderItem();
        }

        public BaseHeaderItemInfo GetHeaderItemAt(int index)
        {
            ensureChildControl();
            return ((TopSelectionRootControl)Controls[0]).GetHeaderItemAt(index);
        }

        public void UpdateHeaderItemAt(int index, BaseHeaderItemInfo info)
        {
            ensureChildControl();
            ((TopSelectionRootControl)Controls[0]).UpdateHeaderItemAt(index, info);
        }

        public void UpdateHeaderItem(BaseHeaderItemInfo info)
        {
            ensureChildControl();
            ((TopSelectionRootControl)Controls[0]).UpdateHeaderItem(info);
        }

        public void DeleteItem(BaseHeaderItemInfo item)
        {
            ensureChildControl();
            ((TopSelectionRootControl)Controls[0]).DeleteItem(item);
        }

        public void RemoveItemAt(int index)
        {
            ensureChildControl();
            ((TopSelectionRootControl)Controls[0]).RemoveItemAt(index);
        }

        public void RemoveSelection()
        {
            ensureChildControl();
            ((TopSelectionRootControl) Controls[0]).RemoveSelection();
        }

        public void SelectItemAt(int index)
        {
            ensureChildControl();
            ((TopSelectionRootControl) Controls[0]).SelectItemAt(index);
        }

        /// <summary>
        /// Creates the child when the window is created, in case no member has done so yet.
        /// </summary>
        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            ensureChildControl();
        }

        /// <summary>
        /// Raised with EventArgs.Empty whenever the child raises its own NeedUpdateUI. The child's
        /// arguments are dropped.
        /// </summary>
        public event EventHandler NeedUpdateUI;

        #endregion

        protected override void OnClientSizeChanged(EventArgs e)
        {
            base.OnClientSizeChanged(e);
            ensureChildControl();
            // Centers the child vertically in the client area. For example, a client height of 60
            // and a child height of 40 give Top = 10. Integer division rounds odd differences
            // down.
            Controls[0].Top = (ClientSize.Height - Controls[0].Height)/2;
        }
        
        /// <summary>
        /// Creates the child only while Controls is empty, so repeated calls are cheap and never
        /// add a second child.
        /// </summary>
        private void ensureChildControl()
        {
            if (Controls.Count <= 0)
            {
                TopSelectionRootControl topSelectionRootControl = new TopSelectionRootControl
                    {
                        TabIndex = 0,
                        Anchor = AnchorStyles.Top | AnchorStyles.Left,
                        Height = DimensionInfos.CoreGlobalInnerControlHeight,
                        Left = 0,
                        Top = (Height - DimensionInfos.CoreGlobalInnerControlHeight - 17) / 2
                        // 17 ist die Höhe der Scrollbar in der MyScrollableControl
                    };
                topSelectionRootControl.PlusClick += (sender, args) =>
                    {
                        // Each event is copied into a local before the null check, so a handler
                        // removed between the check and the call cannot cause a
                        // NullReferenceException. Passing this as the sender hides the inner
                        // control from subscribers.
                        var eh = PlusClick;
                        if (eh != null)
                            eh(this, args);
                    };
                topSelectionRootControl.SelectedHeaderItemChanging += (sender, args) =>
                    {
                        var eh = SelectedHeaderItemChanging;
                        if (eh != null)
                            eh(this, args);
                    };
                topSelectionRootControl.RightClickOnItem += (sender, args) =>
                {
                    var eh = RightClickOnItem;
                    if (eh != null)
                        eh(this, args);
                };
                topSelectionRootControl.SelectedHeaderItemChanged += (sender, args) =>
                    {
                        var eh = SelectedHeaderItemChanged;
                        if (eh != null)
                            eh(this, args);
                    };
                topSelectionRootControl.NeedUpdateUI += (param0, param1) =>
                {
                    var eh = NeedUpdateUI;
                    if (eh != null)
                        eh(this, EventArgs.Empty);
                };

                Controls.Add(topSelectionRootControl);
            }
        }

        #region ueberschriebene Eigenschaften, damit Designer richtig funktioniert

        /// <summary>
        /// Gets or sets the background color for the control.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override Color BackColor
        {
            get
            {
                // The getter always returns the skin color, and the setter ignores the value and
                // writes the skin color. Hiding it from the designer keeps any other color from
                // being serialized.
                return SkinHelper.TextTabsImageEditingDimensions.BackColor;
            }
            set
            {
                base.BackColor = SkinHelper.TextTabsImageEditingDimensions.BackColor;
            }
        }

        /// <summary>
        /// Gets or sets the height of the control.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public new int Height
        {
            get
            {
                return DimensionInfos.OuterControlTotalHeight;
            }
            set
            {
                base.Height = DimensionInfos.OuterControlTotalHeight;
            }
        }

        /// <summary>
        /// Gets or sets the minimum size the control can be resized to.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override Size MinimumSize
        {
            get
            {
                // Width may shrink to 10 pixels, while the height stays at
                // OuterControlTotalHeight. Together with MaximumSize this locks the height in both
                // directions.
                return new Size(10, DimensionInfos.OuterControlTotalHeight);
            }
            set
            {
                base.MinimumSize = new Size(10, DimensionInfos.OuterControlTotalHeight);
            }
        }

        /// <summary>
        /// Gets or sets the maximum size the control can be resized to.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override Size MaximumSize
        {
            get
            {
                // Width may grow to 16384 pixels at most, and the height is again fixed at
                // OuterControlTotalHeight.
                return new Size(16384, DimensionInfos.OuterControlTotalHeight);
            }
            set
            {
                base.MaximumSize = new Size(16384, DimensionInfos.OuterControlTotalHeight);
            }
        }

        #endregion

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            if (DesignModeHelper.IsDesignMode)
            {
                // Rahmen
                using (HatchBrush hb = new HatchBrush(HatchStyle.DashedVertical, SystemColors.ControlDark))
                {
                    using (Pen p = new Pen(hb))
                    {
                        Rectangle rect = ClientRectangle;
                        // DrawRectangle covers Width + 1 by Height + 1 pixels. Shrinking the
                        // rectangle by 1 on each side keeps the right and bottom dashes inside the
                        // visible client area.
                        rect.Inflate(-1, -1);
                        e.Graphics.DrawRectangle(p, rect);
                    }
                }
            }
            else
            {
                // Draws a one pixel separator on the last visible row. ClientRectangle.Bottom is
                // exclusive, hence Bottom - 1.
                e.Graphics.DrawLine(SkinHelper.GetUntranslatedPen(SkinHelper.AssetManagementImagesDialogSeparatorColor), new Point(ClientRectangle.Left, ClientRectangle.Bottom - 1), new Point(ClientRectangle.Right, ClientRectangle.Bottom - 1));
            }
        }

        /// <summary>
        /// Callers must make sure the child already exists, because unlike the public members this
        /// method does not call ensureChildControl.
        /// </summary>
        internal void CheckRepositionRedrawChildAfterCountChange()
        {
            // If the child fits, it is centered horizontally. For example, a client width of 500
            // and a child width of 300 give Left = 100. A wider child starts at 0 so it can
            // scroll.
            if (Controls[0].Width <= ClientSize.Width)
            {
                // nicht scrollbar im '<-' or '->' sinn
                Controls[0].Left = (ClientSize.Width - Controls[0].Width)/2;
            }
            else
            {
                // scrollbar im '<-' or '->' sinn
                Controls[0].Left = 0;
            }

            // Invalidate(true) also repaints the child after it moves, and Update() paints at once
            // instead of waiting for the next paint message.
            Invalidate(true);
            Update();
        }
    }

    /// <summary>
    /// Reports a selection that has already changed. All values are set once in the constructor and
    /// have private setters. Pos is nullable and may therefore carry no point.
    /// </summary>
    public class SelectedHeaderItemChangedEventArgs : EventArgs
    {
        public SelectedHeaderItemChangedEventArgs(BaseHeaderItemInfo previouslySelectedItem, int index, BaseHeaderItemInfo selectedItem, MouseButtons buttons, Point? pos)
        {
            PreviouslySelectedItem = previouslySelectedItem;
            Index = index;
            SelectedItem = selectedItem;
            Buttons = buttons;
            Pos = pos;
        }

        public BaseHeaderItemInfo PreviouslySelectedItem { get; private set; }

        public int Index { get; private set; }

        public BaseHeaderItemInfo SelectedItem { get; private set; }

        public MouseButtons Buttons { get; private set; }

        public Point? Pos { get; private set; }
    }

    /// <summary>
    /// Derives from CancelEventArgs, so handlers can set Cancel. What the raising code does with
    /// Cancel is decided by that code. Unlike the selection arguments, ScreenPos is always a point.
    /// </summary>
    public class RightClickOnItemEventArgs : System.ComponentModel.CancelEventArgs
    {
        public RightClickOnItemEventArgs(int index, BaseHeaderItemInfo item, MouseButtons buttons, Point screenPos)
        {
            Index = index;
            Item = item;
            Buttons = buttons;
            ScreenPos = screenPos;
        }

        public int Index { get; private set; }
        
        public BaseHeaderItemInfo Item { get; private set; }

        public MouseButtons Buttons { get; private set; }

        public Point ScreenPos { get; private set; }
    }

    /// <summary>
    /// Sent before the selection changes. A handler sets Cancel to block the switch, and uses
    /// Buttons to tell left clicks from right clicks.
    /// </summary>
    public class SelectedHeaderItemChangingEventArgs : System.ComponentModel.CancelEventArgs
    {
        public SelectedHeaderItemChangingEventArgs(BaseHeaderItemInfo previouslySelectedItem, int index, BaseHeaderItemInfo newSelectedItem, MouseButtons buttons, Point? pos)
        {
            PreviouslySelectedItem = previouslySelectedItem;
            Index = index;
            NewSelectedItem = newSelectedItem;
            Buttons = buttons;
            Pos = pos;
        }

        public BaseHeaderItemInfo PreviouslySelectedItem { get; private set; }

        public int Index { get; private set; }

        public BaseHeaderItemInfo NewSelectedItem { get; private set; }

        public MouseButtons Buttons { get; private set; }

        public Point? Pos { get; private set; }
    }
}
