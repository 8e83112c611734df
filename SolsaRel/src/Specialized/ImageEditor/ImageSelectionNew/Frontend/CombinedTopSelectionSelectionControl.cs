/*
 * A fixed-height scrollable strip that hosts exactly one TopSelectionRootControl as Controls[0],
 * created on first need by ensureChildControl. Every public item method first calls
 * ensureChildControl and then forwards to that child, so callers never touch the child directly.
 * The child's events are re-raised with this control as sender, and cancelable args are passed
 * through as the same object. Height, minimum and maximum size and back color are pinned to
 * DimensionInfos and SkinHelper values whatever is assigned. The child is centered vertically on
 * resize and horizontally after count changes, falling back to the left edge when it is wider than
 * the client area.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using SolsaRel.Specialized.ImageEditor.ImageSelectionNew.BackendBase;
using SolsaRel.Specialized.ImageEditor.ImageSelectionNew.BackendDimensions;
using SolsaRel.Specialized.ImageEditor.ImageSelectionNew.Configuration;
using SolsaRel.Skinning;
using SolsaRel.Skinning.CustomScrollable;

namespace SolsaRel.Specialized.ImageEditor.ImageSelectionNew.Frontend
{
    public class CombinedTopSelectionSelectionControl : MyScrollableControl
    {
        public static Size GetContentImageDimensions()
        {
            return ImageInfos.LayoutInhaltSize;
        }

        public CombinedTopSelectionSelectionControl()
        {
            // At design time the style setup is skipped, but the pinned height and back color
            // below still apply.
            if (!DesignModeHelper.IsDesignMode)
            {
                DoubleBuffered = true;

                // AllPaintingInWmPaint together with UserPaint and OptimizedDoubleBuffer paints in
                // one off-screen pass, which avoids flicker on resize.
                SetStyle(ControlStyles.AllPaintingInWmPaint, true);
                SetStyle(ControlStyles.ResizeRedraw, true);

                SetStyle(ControlStyles.UserPaint, true);
                SetStyle(ControlStyles.OptimizedDoubleBuffer, true);

                // With StandardDoubleClick off, no DoubleClick event is raised; StandardClick
                // keeps normal Click events.
                SetStyle(ControlStyles.StandardDoubleClick, false);
                SetStyle(ControlStyles.StandardClick, true);
                SetStyle(ControlStyles.Selectable, true);

                // Applies the changed styles to a window handle that may already exist.
                UpdateStyles();

                this.Enabled = true;
                this.Visible = true;
                this.TabStop = true;
            }

            // This goes through the hidden Height setter, which ignores the value and stores
            // OuterControlTotalHeight.
            Height = DimensionInfos.OuterControlTotalHeight;

            BackColor = SkinHelper.TextTabsImageEditingDimensions.BackColor;
        }

        public event EventHandler PlusClick;

        public event EventHandler<RightClickOnItemEventArgs> RightClickOnItem;

        public event EventHandler<SelectedHeaderItemChangingEventArgs> SelectedHeaderItemChanging;

        public event EventHandler<SelectedHeaderItemChangedEventArgs> SelectedHeaderItemChanged;

        /// <summary>
        /// Selects the outer control first, then moves focus on to the child so that keyboard input
        /// reaches the child.
        /// </summary>
        public void SelectAndFocus()
        {
            Select();
            Focus();

            ensureChildControl();

            this.Controls[0].Select();
            this.Controls[0].Focus();
        }

        /// <summary>
        /// A zero margin lets layout containers place the strip flush against its neighbours.
        /// </summary>
        protected override Padding DefaultMargin
        {
            get
            {
                return new Padding(0, 0, 0, 0);
            }
        }

        public void AddItem(BaseImageSelectionInfo info)
        {
            ensureChildControl();
            TopSelectionRootControl child = (TopSelectionRootControl)(this.Controls[0]);
            child.AddItem(info);
            // A newly added item becomes the selection.
            child.SelectLast();            
        }

        /// <summary>
        /// Can be called only once, and only while the child has no items; an earlier AddItem also
        /// blocks it. An empty array leaves ItemCount at zero, so a later call is still allowed.
        /// </summary>
        public void AddItems(params BaseImageSelectionInfo[] infos)
        {
            if (this.ItemCount > 0)
                throw new Exception("AddItems für das Header-Auswahl-Control darf nur einmal aufgerufen werden.");

            ensureChildControl();
            TopSelectionRootControl child = (TopSelectionRootControl)(this.Controls[0]);
            child.AddItems(infos);
            child.SelectFirst();
        }

        /// <summary>
        /// Reading this creates the child if it is missing, so it works before the control is
        /// shown.
        /// </summary>
        public int ItemCount
        {
            get
            {
                ensureChildControl();
                return ((TopSelectionRootControl)(this.Controls[0])).ItemCount;
            }
        }

        /// <summary>
        /// All forwarding members rely on Controls[0] being the TopSelectionRootControl. Adding any
        /// other control before the child exists would break the casts.
        /// </summary>
        public BaseImageSelectionInfo[] GetItems()
        {
            ensureChildControl();
            return ((TopSelectionRootControl)(this.Controls[0])).GetItems();
        }

        public BaseImageSelectionInfo GetSelectedHeaderItem()
        {
            ensureChildControl();
            return ((TopSelectionRootControl)(this.Controls[0])).GetSelectedHeaderItem();
        }

        public BaseImageSelectionInfo GetHeaderItemAt(int index)
        {
            ensureChildControl();
            return ((TopSelectionRootControl)(this.Controls[0])).GetHeaderItemAt(index);
        }

        public void UpdateHeaderItemAt(int index, BaseImageSelectionInfo info)
        {
            ensureChildControl();
            ((TopSelectionRootControl)(this.Controls[0])).UpdateHeaderItemAt(index, info);
        }

        public void UpdateHeaderItem(BaseImageSelectionInfo info)
        {
            ensureChildControl();
            ((TopSelectionRootControl)(this.Controls[0])).UpdateHeaderItem(info);
        }

        public void DeleteItem(BaseImageSelectionInfo item)
        {
            ensureChildControl();
            ((TopSelectionRootControl)(this.Controls[0])).DeleteItem(item);
        }

        public void RemoveItemAt(int index)
        {
            ensureChildControl();
            ((TopSelectionRootControl)(this.Controls[0])).RemoveItemAt(index);
        }

        public void RemoveSelection()
        {
            ensureChildControl();
            ((TopSelectionRootControl)(this.Controls[0])).RemoveSelection();
        }

        public void SelectItemAt(int index)
        {
            ensureChildControl();
            ((TopSelectionRootControl)(this.Controls[0])).SelectItemAt(index);
        }


        /// <summary>
        /// Creates the child when the control is first created, even if no item method has been
        /// called yet.
        /// </summary>
        protected override void OnCreateControl()
        {
            base.OnCreateControl();

            ensureChildControl();
        }

        /// <summary>
        /// Re-raised with EventArgs.Empty rather than the child's args.
        /// </summary>
        public event EventHandler NeedUpdateUI;

        protected override void OnClientSizeChanged(EventArgs e)
        {
            base.OnClientSizeChanged(e);

            ensureChildControl();
            // Centers the child vertically. For example, a client height of 40 and a child height
            // of 24 give Top = 8; odd differences round down.
            Controls[0].Top = (ClientSize.Height - Controls[0].Height) / 2;
        }

        /// <summary>
        /// Creates the child only when no control exists, so repeated calls are cheap and the child
        /// is the only control, at index 0.
        /// </summary>
        private void ensureChildControl()
        {
            if (this.Controls.Count <= 0)
            {
                var hs = new TopSelectionRootControl()
                {
                    TabIndex = 0,
                    Anchor = AnchorStyles.Top | AnchorStyles.Left,
                    Height = DimensionInfos.CoreGlobalInnerControlHeight,
                    Left = 0,
                    Top = (this.Height - DimensionInfos.CoreGlobalInnerControlHeight - 17) / 2
                };

                hs.PlusClick += (sender, args) =>
                {
                    // Copying the event to a local first means an unsubscribe between the null
                    // check and the call cannot lead to invoking null.
                    EventHandler handler = PlusClick;
                    if (handler != null)
                        handler(this, args);
                };

                hs.SelectedHeaderItemChanging += (sender, args) =>
                {
                    // The same CancelEventArgs instance reaches outer subscribers, so a Cancel
                    // they set is visible to the child once the handler returns.
                    EventHandler<SelectedHeaderItemChangingEventArgs> handler = SelectedHeaderItemChanging;
                    if (handler != null)
                        handler(this, args);
                };

                hs.RightClickOnItem += (sender, args) =>
                {
                    EventHandler<RightClickOnItemEventArgs> handler = RightClickOnItem;
                    if (handler != null)
                        handler(this, args);
                };

                // Routed through the virtual method so that derived controls can intercept or
                // extend the notification.
                hs.SelectedHeaderItemChanged += (sender, args) => OnSelectedHeaderItemChanged(args);

                hs.NeedUpdateUI += (o, args) =>
                {
                    EventHandler handler = NeedUpdateUI;
                    if (handler != null)
                        handler(this, EventArgs.Empty);
                };

                Controls.Add(hs);
            }
        }

        protected virtual void OnSelectedHeaderItemChanged(SelectedHeaderItemChangedEventArgs args)
        {
            EventHandler<SelectedHeaderItemChangedEventArgs> eh = SelectedHeaderItemChanged;
            if (eh != null)
                eh(this, args);
        }

        /// <summary>
        /// Getter and setter both use the skin color and ignore the assigned value. The attributes
        /// hide the property from the designer, so no value is serialized.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override Color BackColor
        {
            get
            {
                return SkinHelper.TextTabsImageEditingDimensions.BackColor;
            }
            set
            {
                base.BackColor = SkinHelper.TextTabsImageEditingDimensions.BackColor;
            }
        }

        /// <summary>
        /// Because this property is declared with new, it is bypassed by code that holds a Control
        /// reference; such callers use Control.Height directly.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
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
        /// Together with MaximumSize, this allows widths from 10 to 16384 and a single fixed
        /// height, so layouts cannot stretch the strip vertically.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override Size MinimumSize
        {
            get
            {
                return new Size(10, DimensionInfos.OuterControlTotalHeight);
            }
            set
            {
                base.MinimumSize = new Size(10, DimensionInfos.OuterControlTotalHeight);
            }
        }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override Size MaximumSize
        {
            get
            {
                return new Size(16384, DimensionInfos.OuterControlTotalHeight);
            }
            set
            {
                base.MaximumSize = new Size(16384, DimensionInfos.OuterControlTotalHeight);
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            // Draws a dashed frame only in the designer so the otherwise empty control stays
            // visible. The inflate by -1 keeps the frame inside the client area: a 200x40 client
            // gives a rectangle of (1,1,198,38), whose right edge lands on pixel 199.
            if (DesignModeHelper.IsDesignMode)
            {
                using (var hb = new HatchBrush(HatchStyle.DashedVertical, SystemColors.ControlDark))
                using (Pen p = new Pen(hb))
                {
                    var r = this.ClientRectangle;
                    r.Inflate(-1, -1);
                    e.Graphics.DrawRectangle(p, r);
                }
            }
        }

        /// <summary>
        /// Expects the child to exist already, because it does not call ensureChildControl. For
        /// example, a client width of 300 and a child width of 200 give Left = 50, while a child of
        /// 400 is placed at 0.
        /// </summary>
        internal void CheckRepositionRedrawChildAfterCountChange()
        {
            if (Controls[0].Width <= this.ClientSize.Width)
            {
                Controls[0].Left = (this.ClientSize.Width - Controls[0].Width) / 2;
            }
            else
            {
                Controls[0].Left = 0;
            }

            // Invalidate(true) also invalidates the child, and Update paints synchronously so the
            // new position shows at once.
            this.Invalidate(true);
            this.Update();
        }
    }

    /// <summary>
    /// A cancelable notice for a click on an item, carrying its index, the item, the mouse buttons
    /// and the position in screen coordinates.
    /// </summary>
    public class RightClickOnItemEventArgs : CancelEventArgs
    {
        public int Index { get; private set; }
        public BaseImageSelectionInfo Item { get; private set; }
        public MouseButtons Buttons { get; private set; }
        public Point ScreenPos { get; private set; }

        public RightClickOnItemEventArgs(int index,
            BaseImageSelectionInfo item,
            MouseButtons buttons,
            Point screenPos) : base()
        {
            this.Index = index;
            this.Item = item;
            this.Buttons = buttons;
            this.ScreenPos = screenPos;
        }
    }

    public class SelectedHeaderItemChangedEventArgs : EventArgs
    {
        public BaseImageSelectionInfo PreviouslySelectedItem { get; private set; }
        public int Index { get; private set; }
        public BaseImageSelectionInfo SelectedItem { get; private set; }
        public MouseButtons Buttons { get; private set; }
        /// <summary>
        /// Nullable, so a selection change may carry no pointer position.
        /// </summary>
        public Point? Pos { get; private set; }

        public SelectedHeaderItemChangedEventArgs(BaseImageSelectionInfo previouslySelectedItem,
            int index,
            BaseImageSelectionInfo selectedItem,
            MouseButtons buttons,
            Point? pos) : base()
        {
            this.PreviouslySelectedItem = previouslySelectedItem;
            this.Index = index;
            this.SelectedItem = selectedItem;
            this.Buttons = buttons;
            this.Pos = pos;
        }
    }

    /// <summary>
    /// The cancelable counterpart of the changed args, raised before the change, with the incoming
    /// item given as NewSelectedItem.
    /// </summary>
    public class SelectedHeaderItemChangingEventArgs : CancelEventArgs
    {
        public BaseImageSelectionInfo PreviouslySelectedItem { get; private set; }
        public int Index { get; private set; }
        public BaseImageSelectionInfo NewSelectedItem { get; private set; }
        public MouseButtons Buttons { get; private set; }
        public Point? Pos { get; private set; }

        public SelectedHeaderItemChangingEventArgs(BaseImageSelectionInfo previouslySelectedItem,
            int index,
            BaseImageSelectionInfo newSelectedItem,
            MouseButtons buttons,
            Point? pos) : base()
        {
            this.PreviouslySelectedItem = previouslySelectedItem;
            this.Index = index;
            this.NewSelectedItem = newSelectedItem;
            this.Buttons = buttons;
            this.Pos = pos;
        }
    }
}
