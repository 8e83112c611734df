/*
 * A panel that lays out a horizontal row of PageTemplateButtons, one per PageTemplateElement, and
 * tracks which one is selected. Initialize stores the elements, rebuilds the buttons left to right
 * using the shared skin dimensions, then sets SelectedIndex. Setting SelectedIndex checks the
 * matching button and raises SelectedIndexChanged. A user click comes back through
 * button_CheckedChanged into the same setter. Height, size limits and back color are pinned to the
 * dimensions object, so their setters ignore the value passed in.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using SolsaRel.Skinning;
using SolsaRel.Specialized.PageTemplateSelection.Button;

namespace SolsaRel.Specialized.PageTemplateSelection
{
    [DesignerAttribute(typeof(Skinning.CustomTextEdit.MySingleLineInputCustomerDesigner))]
    public class PageTemplateSelectionControl : Panel
    {
        #region Private fields

        #region Nested types

        /// <summary>
        /// Stored in each button's Tag. It holds the element's position in _elements so that a
        /// checked change can be mapped back to an index.
        /// </summary>
        internal class ButtonTagInfo
        {
            public int Index
            {
                get;
                set;
            }
        }

        #endregion

        private PageTemplateElement[] _elements;
        /// <summary>
        /// -1 means nothing is selected. It stays -1 until Initialize or a SelectedIndex
        /// assignment.
        /// </summary>
        private Int32 _selectedIndex = -1;

        #endregion

        #region Public members

        /// <summary>
        /// Every layout and color value is read through this property from SkinHelper at the moment
        /// it is used.
        /// </summary>
        public PageTemplatesDimensions Dimensions
        {
            get
            {
                return SkinHelper.PageTemplatesDimensions;
            }
        }

        #endregion

        #region Constructor and other instance initializers

        public PageTemplateSelectionControl()
        {
            // Height is the hiding property below, so this assigns GlobalHeight whatever is given.
            Height = Dimensions.GlobalHeight;
            BackColor = Dimensions.BackColor;

            if (!DesignModeHelper.IsDesignMode)
            {
                DoubleBuffered = true;

                SetStyle(ControlStyles.AllPaintingInWmPaint, true);
                SetStyle(ControlStyles.ResizeRedraw, true);
                SetStyle(ControlStyles.UserPaint, true);
                SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
                UpdateStyles();
            }
        }

        #endregion

        

        #region Overrides

        protected override Padding DefaultMargin
        {
            get
            {
                return new Padding(0, 0, 0, 0);
            }
        }

        /// <summary>
        /// Width is capped at 16384 and height is locked to GlobalHeight. The setter discards its
        /// argument. MinimumSize below does the same with a width of 10.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override System.Drawing.Size MaximumSize
        {
            get
            {
                return new Size(16384, Dimensions.GlobalHeight);
            }
            set
            {
                base.MaximumSize = new Size(16384, Dimensions.GlobalHeight);
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override System.Drawing.Size MinimumSize
        {
            get
            {
                return new Size(10, Dimensions.GlobalHeight);
            }
            set
            {
                base.MinimumSize = new Size(10, Dimensions.GlobalHeight);
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public new Int32 Height
        {
            get
            {
                return Dimensions.GlobalHeight;
            }
            set
            {
                base.Height = Dimensions.GlobalHeight;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override System.Drawing.Color BackColor
        {
            get
            {
                return Dimensions.BackColor;
            }
            set
            {
                base.BackColor = Dimensions.BackColor;
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            // In the designer, draws a dashed frame inside the padding. Inflating by -1 keeps the
            // right and bottom edges inside the client area, because DrawRectangle covers width+1
            // pixels.
            if (DesignModeHelper.IsDesignMode)
            {
                using (var b = new System.Drawing.Drawing2D.HatchBrush(System.Drawing.Drawing2D.HatchStyle.DashedVertical, SystemColors.ControlDark))
                {
                    using (var pen = new Pen(b))
                    {
                        var rect = new Rectangle(this.ClientRectangle.Left + this.Padding.Left,
                                                    this.ClientRectangle.Top + this.Padding.Top,
                                                    this.ClientRectangle.Width - this.Padding.Horizontal,
                                                    this.ClientRectangle.Height - this.Padding.Vertical);
                        rect.Inflate(-1, -1);

                        e.Graphics.DrawRectangle(pen, rect);
                    }
                }
            }
        }

        #endregion
        
        #region Events

        public event EventHandler SelectedIndexChanged;

        #endregion

        #region Public methods

        /// <summary>
        /// elements must not be null, since recreateControls enumerates it. initialIndex is not
        /// range-checked: an out-of-range value is stored, and every button is left unchecked.
        /// </summary>
        public void Initialize(PageTemplateElement[] elements, Int32 initialIndex = 0)
        {
            _elements = elements;

            recreateControls();

            SelectedIndex = initialIndex;
        }

        #endregion

        #region Control properties

        /// <summary>
        /// The setter raises the event on every assignment, even when the value is unchanged.
        /// _selectedIndex is written before updateSelectedState. The Checked changes that
        /// updateSelectedState makes re-enter button_CheckedChanged, which then sees index ==
        /// _selectedIndex and returns without recursing.
        /// </summary>
        public Int32 SelectedIndex
        {
            get
            {
                return _selectedIndex;
            }
            set
            {
                _selectedIndex = value;
                updateSelectedState();

                OnSelectedIndexChanged(EventArgs.Empty);
            }
        }

        protected virtual void OnSelectedIndexChanged(EventArgs args)
        {
            if (SelectedIndexChanged != null)
            {
                SelectedIndexChanged(this, EventArgs.Empty);
            }
        }

        #endregion

        #region Helper methods

        /// <summary>
        /// Buttons are placed left to right. For example, with GlobalPaddingX 8, ItemDistanceX 4
        /// and buttons 60 wide, the Left values are 8, 72 and 136. TabIndex runs from 1 while the
        /// index runs from 0.
        /// </summary>
        private void recreateControls()
        {
            Controls.Clear();

            Int32 actX = Dimensions.GlobalPaddingX;
            Int32 tabIndex = 0;
            Int32 index = 0;

            foreach (PageTemplateElement pte in _elements)
            {
                tabIndex++;

                if (index > 0)
                    actX += Dimensions.ItemDistanceX;

                var ctrl = addButton(tabIndex, index, actX, pte);
                // The width is whatever PageTemplateButton gives itself; this method never sets
                // it.
                actX += ctrl.Width;

                index++;
            }
        }

        private Control addButton(int tabIndex, int index, int xPos, PageTemplateElement element)
        {
            var newButton = new PageTemplateButton(element, this);

            newButton.Left = xPos;
            // Centers the button vertically. For example, GlobalHeight 40 and SelectedHeight 30
            // give Top 5.
            newButton.Top = (Dimensions.GlobalHeight - Dimensions.SelectedHeight) / 2;
            newButton.Height = Dimensions.SelectedHeight;
            newButton.Anchor = AnchorStyles.Left;
            newButton.Tag = new ButtonTagInfo() { Index = index };
            // All buttons share group 1 with AllowAllUnchecked off, so they act as one exclusive
            // set.
            newButton.GroupIndex = 1;
            newButton.AllowAllUnchecked = false;
            newButton.TabIndex = tabIndex;
            newButton.TabStop = false;
            newButton.Image = element.Image;
            newButton.ImageLocation = DevExpress.XtraEditors.ImageLocation.MiddleCenter;
            newButton.InternalCaptionOffset = Dimensions.InternalCaptionOffset;
            newButton.InternalImageOffset = Dimensions.InternalImageOffset;

            newButton.CheckedChanged += new EventHandler(button_CheckedChanged);

            this.Controls.Add(newButton);

            return newButton;
        }

        private void button_CheckedChanged(object sender, EventArgs e)
        {
            var ctrl = (PageTemplateButton)sender;
            // This fires for the button being unchecked as well as the one being checked; only
            // a newly checked button that differs from the current selection sets SelectedIndex.
            int index = ((ButtonTagInfo)ctrl.Tag).Index;

            if (!ctrl.Checked || index == _selectedIndex)
                return;

            SelectedIndex = index;
        }

        #endregion

        #region Public helper methods

        /// <summary>
        /// Returns 0 before Initialize.
        /// </summary>
        public int ElementCount
        {
            get
            {
                if (_elements != null)
                    return _elements.Length;

                return 0;
            }
        }

        /// <summary>
        /// Returns null while SelectedIndex is -1 or outside the element array.
        /// </summary>
        public PageTemplateElement GetSelectedElement()
        {
            return GetElementAt(SelectedIndex);
        }

        public void SelectByTag(object t)
        {
            if (_elements == null)
                return;

            for (int i = 0; i < _elements.Length; i++)
            {
                // == on object compares references. Two separately boxed values of 5 do not match,
                // while the same instance does. The first match wins; if nothing matches, the
                // selection is left unchanged and no event is raised.
                if (_elements[i].Tag == t)
                {
                    SelectedIndex = i;
                    return;
                }
            }
        }

        public PageTemplateElement GetElementAt(int index)
        {
            if (_elements == null)
                return null;

            if (index < 0)
                return null;

            if (index >= _elements.Length)
                return null;

            return _elements[index];
        }

        #endregion

        #region Update state and appearance

        /// <summary>
        /// Counts only PageTemplateButton children, in Controls order. This lines up with _elements
        /// because addButton adds buttons in element order. A selected index outside the range
        /// unchecks every button.
        /// </summary>
        private void updateSelectedState()
        {
            int index = -1;

            foreach (Control ctrl in this.Controls)
            {
                var b = ctrl as PageTemplateButton;
                if (b != null)
                {
                    index++;

                    if (index == _selectedIndex)
                        b.Checked = true;
                    else
                        b.Checked = false;
                }
            }
        }

        #endregion
    }
}
