/*
 * A fixed-height WinForms host that creates one LayoutSelectRootControl child on demand and passes
 * its API and events through. Each public member first calls ensureChildControl and then casts
 * Controls[0] to the root control, so the child exists before any forwarding. The child is built
 * once, on first API use or in OnCreateControl, whichever comes first. Child events are raised
 * again with this control as sender and are dropped while EventsPaused is true. Height, minimum
 * and maximum size, and BackColor are pinned to dimension and skin constants, and their setters
 * ignore the value passed. In design mode the style setup is skipped and a dashed outline is
 * painted instead.
 */
namespace SolsaRel.Specialized.LayoutDesigner.CombinedLargeLayoutSelection.Frontend {
  using System;
  using System.ComponentModel;
  using System.Drawing;
  using System.Drawing.Drawing2D;
  using System.Windows.Forms;
  using SolsaRel.General;
  using SolsaRel.Skinning;
  using SolsaRel.Skinning.CustomScrollable;
  using SolsaRel.Specialized.LayoutDesigner.CombinedLargeLayoutSelection.BackendBase;
  using SolsaRel.Specialized.LayoutDesigner.CombinedLargeLayoutSelection.BackendDimensions;
  using SolsaRel.Specialized.LayoutDesigner.CombinedLargeLayoutSelection.Configuration;

  public class CombinedLargeLayoutSelectionControl : MyScrollableControl, IEventPausable {
    public CombinedLargeLayoutSelectionControl() {
      // Outside the designer the control paints itself double-buffered, turns off standard
      // double-click and is made selectable so it can take focus.
      if (!DesignModeHelper.IsDesignMode) {
        DoubleBuffered = true;
        SetStyle(ControlStyles.AllPaintingInWmPaint, true);
        SetStyle(ControlStyles.ResizeRedraw, true);
        SetStyle(ControlStyles.UserPaint, true);
        SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
        SetStyle(ControlStyles.StandardDoubleClick, false);
        SetStyle(ControlStyles.StandardClick, true);
        SetStyle(ControlStyles.Selectable, true);
        UpdateStyles();

        Enabled = true;
        Visible = true;
        TabStop = true;
      }

      // These assignments go through the overriding members below, which store the constants and
      // not the given values.
      Height = DimensionInfos.OuterControlTotalHeight;
      BackColor = SkinHelper.NewWebsiteWizardCombinedLayoutSelectAppearanceInfos.BackgroundColor;
    }

    public event EventHandler<SelectedLayoutChangingEventArgs> SelectedLayoutChanging;
    public event EventHandler<SelectedLayoutChangedEventArgs> SelectedLayoutChanged;
    public event EventHandler NeedUpdateUI;

    /// <summary>
    /// While this is true, forwarded events are discarded, not queued. Nothing is replayed when it
    /// turns false again.
    /// </summary>
    public bool EventsPaused { get; set; }

    public void SelectAndFocus() {
      Select();
      // Focus goes to the host first and then to the child, so the child ends up holding keyboard
      // focus.
      Focus();

      ensureChildControl();
      Controls[0].Select();
      Controls[0].Focus();
    }

    protected override Padding DefaultMargin {
      get { return new Padding(0, 0, 0, 0); }
    }

    public void AddLayouts(params BaseLayoutInfo[] infos) {
      ensureChildControl();
      var root = (LayoutSelectRootControl) Controls[0];
      root.AddLayouts(infos);
      // SelectFirst is called after every batch, including when layouts are added to a list that
      // already has a selection.
      root.SelectFirst();
    }

    public int ElementCount {
      get {
        ensureChildControl();
        return ((LayoutSelectRootControl) Controls[0]).ElementCount;
      }
    }

    public BaseLayoutInfo GetSelectedLayout() {
      ensureChildControl();
      return ((LayoutSelectRootControl) Controls[0]).GetSelectedLayout();
    }

    public BaseLayoutInfo GetLayoutByIndex(int index) {
      ensureChildControl();
      return ((LayoutSelectRootControl) Controls[0]).GetLayoutByIndex(index);
    }

    public void RemoveSelection() {
      ensureChildControl();
      ((LayoutSelectRootControl) Controls[0]).RemoveSelection();
    }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public int SelectedIndex {
      get {
        ensureChildControl();
        return ((LayoutSelectRootControl) Controls[0]).SelectedIndex;
      }
    }

    public void SelectLayoutByIndex(int index) {
      ensureChildControl();
      ((LayoutSelectRootControl) Controls[0]).SelectLayoutByIndex(index);
    }

    protected override void OnCreateControl() {
      base.OnCreateControl();
      ensureChildControl();
    }

    private void ensureChildControl() {
      // Only the first call builds the child. Every later call returns here because Controls is no
      // longer empty.
      if (Controls.Count > 0) return;
      // Top is (Height - inner height - 17) / 2 with integer division. For example, an outer
      // height of 200 and an inner height of 150 give (200 - 150 - 17) / 2 = 16.
      var control = new LayoutSelectRootControl {
        TabIndex = 0,
        Anchor = AnchorStyles.Top | AnchorStyles.Left,
        Height = DimensionInfos.CoreGlobalInnerControlHeight,
        Left = 0,
        Top = (Height - DimensionInfos.CoreGlobalInnerControlHeight - 17) / 2,
      };
      control.SelectedLayoutChanging += (sender, args) => {
                                          // The event is copied to a local before the null test,
                                          // so a handler removed between the test and the call
                                          // cannot cause a null invocation. The child's args are
                                          // passed on unchanged.
                                          var e = SelectedLayoutChanging;
                                          if (e!=null && !EventsPaused) {
                                            e(this, args);
                                          }
                                        };
      control.SelectedLayoutChanged += (sender, args) => {
                                         var e = SelectedLayoutChanged;
                                         if (e != null && !EventsPaused) {
                                           e(this, args);
                                         }
                                       };
      control.NeedUpdateUI += (sender, args) => {
                                         var e = NeedUpdateUI;
                                         if (e != null && !EventsPaused) {
                                           // The child's arguments are replaced with
                                           // EventArgs.Empty.
                                           e(this, EventArgs.Empty);
                                         }
                                       };
      Controls.Add(control);
    }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public override Color BackColor {
      // The getter always returns the skin color, and the setter writes that color whatever value
      // it receives.
      get { return SkinHelper.NewWebsiteWizardCombinedLayoutSelectAppearanceInfos.BackgroundColor; }
      set {
        base.BackColor = SkinHelper.NewWebsiteWizardCombinedLayoutSelectAppearanceInfos.BackgroundColor;
      }
    }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public new int Height {
      // This member hides Control.Height with new, so code that holds the control as a Control
      // reaches base.Height and bypasses this pin.
      get { return DimensionInfos.OuterControlTotalHeight; }
      set {
        base.Height = DimensionInfos.OuterControlTotalHeight;
      }
    }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public override Size MinimumSize {
      // Minimum and maximum share the same height, so layout can change only the width, within 10
      // to 16384 pixels.
      get { return new Size(10, DimensionInfos.OuterControlTotalHeight); }
      set {
        base.MinimumSize = new Size(10, DimensionInfos.OuterControlTotalHeight);
      }
    }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public override Size MaximumSize {
      get { return new Size(16384, DimensionInfos.OuterControlTotalHeight); }
      set {
        base.MaximumSize = new Size(16384, DimensionInfos.OuterControlTotalHeight);
      }
    }

    protected override void OnPaint(PaintEventArgs e) {
      base.OnPaint(e);
      if (DesignModeHelper.IsDesignMode) {
        using (var hb = new HatchBrush(HatchStyle.DashedVertical, SystemColors.ControlDark))
        using (var p = new Pen(hb)) {
          var rect = ClientRectangle;
          // The rectangle is shrunk by 1 pixel on each side so the right and bottom edges of the
          // outline stay inside the client area.
          rect.Inflate(-1, -1);
          e.Graphics.DrawRectangle(p, rect);
        }
      }
    }
  }
}
