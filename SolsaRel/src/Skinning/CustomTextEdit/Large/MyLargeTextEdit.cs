/*
 * An edit control with a fixed height of 43 pixels that paints its own background, applies the
 * large dialog font and colors when created, and places its cue label at a fixed left offset. The
 * constructor stores the border skin info. Outside design mode, and when the skin is not empty, it
 * also assigns a view info built from Properties, which OnCreateControl then styles. DoHideCaret
 * and DoShowCaret set a flag that OnGotFocus reads, so a hidden caret stays hidden after focus
 * changes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using DevExpress.XtraEditors;
using DevExpress.XtraEditors.ViewInfo;
using DevExpress.XtraEditors.Repository;

using SolsaRel.Skinning.CustomTextEdit.BorderSkinning;
using SolsaRel.Skinning.CustomTextEdit.Normal;
using SolsaRel.General;

namespace SolsaRel.Skinning.CustomTextEdit.Large
{
  #region Designer
  [Designer(typeof(MySingleLineInputCustomerDesigner))]
  public class MyLargeTextEdit : ExtendedManagedCueTextEdit, IMyBorderSkinInfoProvider
  {
    #region Constants

    private const int AddIndent = 5;

    #endregion

    #region Fields

    /// <summary>
    /// Set by DoHideCaret and cleared by DoShowCaret, then read in OnGotFocus to hide the caret
    /// again when focus returns.
    /// </summary>
    private bool _wantHideCaret;

    #endregion

    #region Properties

    public MyBorderSkinInfo BorderSkinInfo
    {
      get;
      private set;
    }

    [DefaultValue(true)]
    public bool WantHoverBorder
    {
      get;
      set;
    }

    [DefaultValue(true)]
    public bool WantFocusBorder
    {
      get;
      set;
    }

    [DefaultValue(true)]
    public bool WantDisabledBorder
    {
      get;
      set;
    }

    #endregion

    #region Misc

    public void DoHideCaret()
    {
      this.HideCaret();

      _wantHideCaret = true;
    }

    public void DoShowCaret()
    {
      this.ShowCaret();

      _wantHideCaret = false;
    }

    protected override void OnGotFocus(EventArgs e)
    {
      base.OnGotFocus(e);

      if (_wantHideCaret)
      {
        this.HideCaret();
      }
    }

    #endregion

    #region CTOR

    public MyLargeTextEdit()
      : this(MyBorderSkinInfo.Default)
    {
    }

    public MyLargeTextEdit(MyBorderSkinInfo skinInfo)
    {
      BorderSkinInfo = skinInfo;

      // The flags are assigned explicitly because DefaultValue attributes only steer designer
      // serialization and do not set initial values.
      WantFocusBorder = true;
      WantHoverBorder = true;
      WantDisabledBorder = true;

      if (!DesignModeHelper.IsDesignMode && !BorderSkinInfo.IsEmpty())
      {
        this.SetField("_viewInfo", this.Properties.CreateViewInfo());
      }
    }

    #endregion

    #region Cue

    protected override Point CalculateCueLabelPosition(Point location)
    {
      Point p = base.CalculateCueLabelPosition(location);

      // The base X is discarded and fixed at 11 plus AdditionalCueOffsetX, so an offset of 4 gives
      // X = 15. Only Y comes from the base position.
      return new Point(11 + this.AdditionalCueOffsetX, p.Y);
    }

    #endregion

    #region OnCreateControl

    protected override void OnCreateControl()
    {
      base.OnCreateControl();

      this.ViewInfo.Appearance.Font = SkinHelper.DialogLargeControlFont;

      // AutoHeight is turned off so the editor does not size itself from its font, which lets the
      // fixed 43-pixel height apply.
      this.Properties.AutoHeight = false;
      this.Height = 43;

      this.ForeColor = SkinHelper.DialogElementTextColor;

      // UseForeColor must be set, or DevExpress ignores the ForeColor given to the disabled
      // appearance.
      this.ViewInfo.AppearanceDisabled.ForeColor = SkinHelper.DisabledTextColor;
      this.ViewInfo.AppearanceDisabled.Options.UseForeColor = true;
    }

    #endregion

    #region Sizing

    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public new int Height
    {
      // Always reads 43, and the setter discards the assigned value in favour of 43.
      get { return 43; }
      set
      {
        base.Height = 43;
      }
    }

    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public override Size MinimumSize
    {
      // Together with MaximumSize, this limits width to 10 through 16384 and pins height at 43,
      // whatever value is assigned.
      get { return new Size(10, 43); }
      set
      {
        base.MinimumSize = new Size(10, 43);
      }
    }

    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public override Size MaximumSize
    {
      get { return new Size(16384, 43); }
      set
      {
        base.MaximumSize = new Size(16384, 43);
      }
    }

    #endregion

    #region Paint

    /// <summary>
    /// Registers the repository item once for the type, before any instance is constructed.
    /// </summary>
    static MyLargeTextEdit()
    {
      RepositoryItemMyLargeTextEdit.Register();
    }

    protected override void OnPaint(PaintEventArgs e)
    {
      // The view bounds are filled with the appearance back brush first, so the base painting
      // draws on top of it.
      Brush brush = this.ViewInfo.PaintAppearance.GetBackBrush(this.ViewInfo.GInfo.Cache);
      Rectangle r = this.ViewInfo.Bounds;
      e.Graphics.FillRectangle(brush, r);

      base.OnPaint(e);
    }

    #endregion

    #region Overrides of ExtendedManagedCueTextEdit

    public override string EditorTypeName
    {
      get
      {
        return "MyLargeTextEdit";
      }
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public new RepositoryItemMyLargeTextEdit Properties
    {
      get
      {
        // Returns null when the base repository item is not a RepositoryItemMyLargeTextEdit.
        RepositoryItemMyLargeTextEdit properties = base.Properties as RepositoryItemMyLargeTextEdit;
        if (properties != null)
        {
          return properties;
        }
        return null;
      }
    }

    #endregion
  }
  #endregion
}
