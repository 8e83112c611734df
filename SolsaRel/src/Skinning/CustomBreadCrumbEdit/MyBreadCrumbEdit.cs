/*
 * Breadcrumb editor with border skin settings, a fixed height of 30 pixels, or 28 without a
 * border, and a fixed font. Its factory overrides supply custom popup, node popup, selector and
 * handler types. The handler calls NotifyEnterKeyDown, which raises EnterKeyDown. Outside design
 * mode, the constructor replaces the view info built by the base.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.ConstrainedExecution;
using System.Security.Permissions;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.DXErrorProvider;
using DevExpress.XtraEditors.Popup;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.ViewInfo;
using SolsaRel.General;
using SolsaRel.Skinning.CustomTextEdit.BorderSkinning;
using SolsaRel.Skinning.CustomTextEdit.Normal;

namespace SolsaRel.Skinning.CustomBreadCrumbEdit
{
   [Designer("DevExpress.XtraEditors.Design.BreadCrumbDesigner, DevExpress.XtraEditors.v14.2.Design")]
   public class MyBreadCrumbEdit : BreadCrumbEdit, IMyBorderSkinInfoProvider
   {
      /// <summary>
      /// Set once in the constructor; the parameterless constructor passes
      /// MyBorderSkinInfo.Default.
      /// </summary>
      public MyBorderSkinInfo BorderSkinInfo { get; private set; }

      /// <summary>
      /// The constructor sets all three border flags to true, which matches DefaultValue, so the
      /// designer serializes them only when changed.
      /// </summary>
      [DefaultValue(true)]
      public bool WantHoverBorder { get; set; }

      [DefaultValue(true)]
      public bool WantFocusBorder { get; set; }

      [DefaultValue(true)]
      public bool WantDisabledBorder { get; set; }

      protected override Padding DefaultMargin
      {
         get { return MyTextEdit.DefMargin; }
      }

      /// <summary>
      /// Runs RepositoryItemMyBreadCrumbEdit.Register once, before the first instance is created.
      /// </summary>
      static MyBreadCrumbEdit()
      {
         RepositoryItemMyBreadCrumbEdit.Register();
      }

      public MyBreadCrumbEdit() : this(MyBorderSkinInfo.Default)
      {
      }

      public MyBreadCrumbEdit(MyBorderSkinInfo skinInfo)
      {
         BorderSkinInfo = skinInfo;
         WantFocusBorder = true;
         WantHoverBorder = true;
         WantDisabledBorder = true;

         // Only outside design mode and with non-empty skin info is "_viewInfo" replaced through
         // ReflectionHelpers.SetField. Until TurnOffDesignMode runs on this thread, design mode
         // holds and the base view info is kept.
         if (!DesignModeHelper.IsDesignMode && !BorderSkinInfo.IsEmpty())
            ReflectionHelpers.SetField(this, "_viewInfo", Properties.CreateViewInfo());
      }

      protected override void OnCreateControl()
      {
         base.OnCreateControl();
         ViewInfo.Appearance.Font = SkinHelper.DialogNormalControlFont;
         ViewInfo.AppearanceDisabled.ForeColor = SkinHelper.DisabledTextColor;
         ViewInfo.AppearanceDisabled.Options.UseForeColor = true;
         // Auto height is switched off before the height is forced, so the editor does not size
         // itself away from calcHeight.
         Properties.AutoHeight = false;
         Properties.AllowFocused = false;
         Height = calcHeight();
      }

      [Browsable(false)]
      [EditorBrowsable(EditorBrowsableState.Never)]
      [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
      public new int Height
      {
         get
         {
            return calcHeight();
         }
         set { base.Height = calcHeight(); }
      }

      [Browsable(false)]
      [EditorBrowsable(EditorBrowsableState.Never)]
      [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
      public override Size MinimumSize
      {
         get { return new Size(10, calcHeight()); }
         set { base.MinimumSize = new Size(10, calcHeight()); }
      }

      [EditorBrowsable(EditorBrowsableState.Never)]
      [Browsable(false)]
      [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
      public override Size MaximumSize
      {
         get { return new Size(16384, calcHeight()); }
         set { base.MaximumSize = new Size(16384, calcHeight()); }
      }

      int calcHeight()
      {
         // A border adds 2 pixels: NoBorder gives 28, any other style 30.
         return 30 - (BorderStyle == BorderStyles.NoBorder ? 2 : 0);
      }

      public override string EditorTypeName
      {
         get { return "MyBreadCrumbEdit"; }
      }

      [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
      public new RepositoryItemMyBreadCrumbEdit Properties
      {
         // The as-cast yields null if the base repository item is of another type.
         get { return base.Properties as RepositoryItemMyBreadCrumbEdit; }
      }

      protected override PopupBaseForm CreatePopupForm()
      {
         return new MyBreadCrumbPopupForm(this);
      }

      protected override BreadCrumbNodePopupForm CreateBreadCrumbNodePopupFormInstance()
      {
         return new MyBreadCrumbNodePopupForm(this);
      }

      protected override DevExpress.XtraEditors.BreadCrumbEditSelector.BreadCrumbSelector CreateSelectorInstance()
      {
         return new MyBreadCrumbSelector(this);
      }

      protected override BreadCrumbEditHandler CreateHandler()
      {
         return new MyBreadCrumbEditHandler(this);
      }

      public event EventHandler EnterKeyDown;

      /// <summary>
      /// The delegate is copied first so that an unsubscribe between the check and the call cannot
      /// leave a null to invoke.
      /// </summary>
      public void NotifyEnterKeyDown()
      {
         var eh = EnterKeyDown;
         if (eh != null)
            eh(this, EventArgs.Empty);
      }
   }
}
