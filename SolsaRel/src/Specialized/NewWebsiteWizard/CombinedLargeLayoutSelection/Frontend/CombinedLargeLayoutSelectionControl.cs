/*
 * A fixed-height control that hosts exactly one LayoutSelectRootControl child, created lazily by
 * ensureChildControl. Each public member first ensures the child exists, then casts Controls[0]
 * and forwards the call to it. The child's NeedUpdateUI and LayoutOrVariantDoubleClick events are
 * raised again with this control as the sender. Height, minimum and maximum size, and back color
 * are pinned to BackendDimensions and SkinHelper values, so assigned values are discarded. In
 * design mode the style setup is skipped and a dashed border is painted.
 */
namespace SolsaRel.Specialized.NewWebsiteWizard.CombinedLargeLayoutSelection.Frontend
{
    #region Using Directives

    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Windows.Forms;

    using SolsaRel.Skinning;
    using SolsaRel.Skinning.CustomScrollable;
    using SolsaRel.Specialized.NewWebsiteWizard.CombinedLargeLayoutSelection.Configuration;

    #endregion

    #region -- class CombinedLargeLayoutSelectionControl --

    public class CombinedLargeLayoutSelectionControl : MyScrollableControl
    {
        #region Constructors

        public CombinedLargeLayoutSelectionControl()
        {
            // Only the style and focus setup depends on design mode; the height and color
            // assignments below run in both cases.
            if (!DesignModeHelper.IsDesignMode)
            {
                DoubleBuffered = true;
                SetStyle(
                    ControlStyles.AllPaintingInWmPaint, true);
                SetStyle(ControlStyles.ResizeRedraw, true);
                SetStyle(ControlStyles.UserPaint, true);
                SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
                // The outer control raises no standard double click; callers learn of double
                // clicks through the child's forwarded LayoutOrVariantDoubleClick event.
                SetStyle(ControlStyles.StandardDoubleClick, false);
                SetStyle(ControlStyles.StandardClick, true);
                SetStyle(ControlStyles.Selectable, true);

                UpdateStyles();

                Enabled = true;
                Visible = true;
                TabStop = true;
            }

            // This assigns the hiding Height property below, which always writes
            // OuterControlTotalHeight to the base, whatever value is given.
            Height = BackendDimensions.DimensionInfos.OuterControlTotalHeight;

            BackColor = SkinHelper.NewWebsiteWizardCombinedLayoutSelectAppearanceInfos.BackgroundColor;
        }

        #endregion

        /// <summary>
        /// This control is selected first, and then focus moves on to the child, which is created
        /// if needed so keyboard input reaches the layout list.
        /// </summary>
        public void SelectAndFocus()
        {
            Select();
            Focus();

            ensureChildControl();

            // Controls[0] is relied on to be the child that ensureChildControl adds.
            Controls[0].Select();
            Controls[0].Focus();
        }

        protected override Padding DefaultMargin => new Padding(0, 0, 0, 0);

        /// <summary>
        /// After every call the child is asked to select its first entry, not only after the first
        /// batch.
        /// </summary>
        public void AddLayouts(
            params BaseLayoutInfo[] infos)
        {
            ensureChildControl();

            var layoutSelectionControl =
                (BackendBase.LayoutSelectRootControl)Controls[0];

            layoutSelectionControl.AddLayouts(infos);

            layoutSelectionControl.SelectFirst();
        }

        /// <summary>
        /// Reading this before the handle exists still works, because the child is created on
        /// demand.
        /// </summary>
        public int ElementCount
        {
            get
            {
                ensureChildControl();

                return ((BackendBase.LayoutSelectRootControl)Controls[0]).ElementCount;
            }
        }

        public BaseLayoutInfo GetSelectedLayout()
        {
            ensureChildControl();

            return ((BackendBase.LayoutSelectRootControl)Controls[0]).GetSelectedLayout();
        }

        public BaseVariantInfo GetSelectedVariant()
        {
            ensureChildControl();

            return ((BackendBase.LayoutSelectRootControl)Controls[0]).GetSelectedVariant();
        }

        /// <summary>
        /// The child is created here even if no public member has been called yet.
        /// </summary>
        protected override void OnCreateControl()
        {
            base.OnCreateControl();

            ensureChildControl();
        }

        #region -- Events --

        public event EventHandler NeedUpdateUI;

        public event EventHandler LayoutOrVariantDoubleClick;

        #endregion

        /// <summary>
        /// Runs only while Controls is empty, so repeated calls add nothing after the first.
        /// </summary>
        private void ensureChildControl()
        {
            if (Controls.Count <= 0)
            {
                // Height here is this control's fixed outer height. The child is centered
                // vertically with 17 pixels excluded. For example, an outer height of 200 and an
                // inner height of 150 give (200-150-17)/2 = 16 after integer division.
                var control =
                    new BackendBase.LayoutSelectRootControl
                        {
                            TabIndex = 0,
                            Anchor = AnchorStyles.Top | AnchorStyles.Left,
                            Height = BackendDimensions.DimensionInfos.CoreGlobalInnerControlHeight,
                            Left = 0,
                            Top =
                                (Height
                                 - BackendDimensions.DimensionInfos.CoreGlobalInnerControlHeight
                                 - 17)/2
                        };

                control.NeedUpdateUI +=
                    delegate
                        {
                            // The handler is copied to a local before the null check, so an
                            // unsubscribe between the check and the call cannot turn it null.
                            var ev = NeedUpdateUI;
                            if (ev!=null) ev(this, EventArgs.Empty);
                        };
                control.LayoutOrVariantDoubleClick +=
                    delegate
                        {
                            var ev = LayoutOrVariantDoubleClick;
                            if (ev != null) ev(this, EventArgs.Empty);
                        };

                Controls.Add(control);
            }
        }

        #region -- Properties --

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override Color BackColor
        {
            get => SkinHelper.NewWebsiteWizardCombinedLayoutSelectAppearanceInfos.BackgroundColor;

            // The assigned value is ignored; the skin color is always stored.
            set => base.BackColor =
                SkinHelper.NewWebsiteWizardCombinedLayoutSelectAppearanceInfos.BackgroundColor;
        }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public new int Height
        {
            get => BackendDimensions.DimensionInfos.OuterControlTotalHeight;
            set => base.Height = BackendDimensions.DimensionInfos.OuterControlTotalHeight;
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override Size MinimumSize
        {
            // Minimum and maximum heights are equal, so layout and docking cannot resize the
            // control vertically.
            get => new Size(10, BackendDimensions.DimensionInfos.OuterControlTotalHeight);

            set =>
                base.MinimumSize =
                    new Size(10, BackendDimensions.DimensionInfos.OuterControlTotalHeight);
        }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override Size MaximumSize
        {
            get => new Size(0x4000, BackendDimensions.DimensionInfos.OuterControlTotalHeight);

            set
                => base.MaximumSize =
                    new Size(0x4000, BackendDimensions.DimensionInfos.OuterControlTotalHeight);
        }

        #endregion

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            // The border appears only on the designer surface, where the otherwise empty control
            // would be invisible.
            if (DesignModeHelper.IsDesignMode)
            {
                using (
                    var brush = new HatchBrush(HatchStyle.DashedVertical, SystemColors.ControlDark))
                {
                    using (var pen = new Pen(brush))
                    {
                        var rc = ClientRectangle;
                        // The rectangle shrinks by one pixel per side, because DrawRectangle
                        // paints the right and bottom edges at Right and Bottom. Without this,
                        // those edges would fall outside the client area.
                        rc.Inflate(-1, -1);

                        e.Graphics.DrawRectangle(pen, rc);
                    }
                }
            }
        }
    }

    #endregion
}
