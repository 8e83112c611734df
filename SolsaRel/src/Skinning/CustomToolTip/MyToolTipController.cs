/*
 * Tooltip controller whose appearance comes from SkinHelper, with text placed top-left and not
 * wrapped. At design time it uses the base view info. Super tips get the standard
 * ToolTipViewInfoSuperTip, and every other tooltip gets MyToolTipViewInfo, which reads
 * NormalToolTipMaxWidth from this controller to limit text width.
 */
using System.ComponentModel;
using DevExpress.Utils;
using DevExpress.Utils.ToolTip.ViewInfo;
using DevExpress.Utils.ViewInfo;

namespace SolsaRel.Skinning.CustomToolTip
{
    public class MyToolTipController : ToolTipController
    {
        public MyToolTipController()
        {
            Appearance.Font = SkinHelper.DialogSmallControlFont;
            Appearance.ForeColor = SkinHelper.DialogElementTextColor;
            Appearance.BackColor = SkinHelper.DialogTextBoxBackgroundColor;
            Appearance.BorderColor = SkinHelper.FormElementThinBorderColor;
            Appearance.TextOptions.HAlignment = HorzAlignment.Near;
            Appearance.TextOptions.VAlignment = VertAlignment.Top;
            Appearance.TextOptions.WordWrap = WordWrap.NoWrap;

            // These flags make the appearance use the assigned colors and text options; the font
            // is set without a matching UseFont flag.
            Appearance.Options.UseBackColor = true;
            Appearance.Options.UseForeColor = true;
            Appearance.Options.UseTextOptions = true;
            Appearance.Options.UseBorderColor = true;
        }

        /// <summary>
        /// If this is zero or less, the base view info measures the text. A positive value is the
        /// width at which normal tooltip text wraps.
        /// </summary>
        [DefaultValue(0)]
        public int NormalToolTipMaxWidth { get; set; }

        protected override ToolTipViewInfoBase CreateViewInfo()
        {
            if (DesignModeHelper.IsDesignMode)
            {
                return base.CreateViewInfo();
            }

            if (CurrentToolTipType == ToolTipType.SuperTip)
            {
                return new ToolTipViewInfoSuperTip(SuperTooltip);
            }

            return new MyToolTipViewInfo(this);
        }
    }
}
