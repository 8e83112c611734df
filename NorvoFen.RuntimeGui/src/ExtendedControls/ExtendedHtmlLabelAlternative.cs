/*
 * Provides a label that renders HTML-formatted text, grows vertically with top-left aligned
 * wrapped text, takes the current skin's dialog background and has no margin or padding. It
 * exposes its text as a generic ControlValue for code that reads and writes controls through
 * IGetSetValue. The settings are applied in the constructor outside design mode and again in
 * OnCreateControl, so a control created in the designer also gets them.
 */
using DevExpress.XtraEditors;
using SolsaRel;
using SolsaRel.Skinning.CustomLabelEdit;
using SolsaRel.SkinningConfiguration;
using System.ComponentModel;
using System.Windows.Forms;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.WinForms.Common;
using Ralvenor.EnterpriseLibrary.Windows.Common;

namespace NorvoFen.RuntimeGui.ExtendedControls
{
   public class ExtendedHtmlLabelAlternative : MyLabelControl, IGetSetValue
   {
      #region ctor

      public ExtendedHtmlLabelAlternative()
      {
         if (!DesignModeHelper.IsDesignMode)
         {
            doEnableHtml();
         }
      }

      protected override void OnCreateControl()
      {
         base.OnCreateControl();
         doEnableHtml();
      }

      private void doEnableHtml()
      {
         AllowHtmlString = true;
         // Vertical auto-size keeps the width and lets the height grow to fit the wrapped text.
         AutoSizeMode = LabelAutoSizeMode.Vertical;
         Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near; // { Default = 0, Near = 1, Center, Far }
         Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Top; // { Default = 0, Top = 1, Center, Bottom }
         Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap; // { Default = 0, NoWrap = 1, Wrap }
         Appearance.Options.UseTextOptions = true;
         // Read from the current skin each time the settings are applied, so a control created
         // after a skin change takes the new colour.
         BackColor = ProducerSkinManager.Instance.CurrentSkin.DialogElementAppearanceInfos.DialogBackgroundColor;
         Padding = new Padding(0, 0, 0, 0);
         Margin = new Padding(0, 0, 0, 0);
      }
      #endregion

      #region public

      [Browsable(false)]
      [EditorBrowsable(EditorBrowsableState.Never)]
      public object ControlValue { get { return Text; } set { Text = ConvertHelper.ToString(value); } }

      #endregion

      #region protected

      /// <summary>
      /// Empty defaults match the zero margin and padding set in doEnableHtml, so resetting these
      /// properties keeps the layout unchanged.
      /// </summary>
      protected override Padding DefaultMargin { get { return Padding.Empty; } }
      protected override Padding DefaultPadding { get { return Padding.Empty; } }

      #endregion
   }
}
