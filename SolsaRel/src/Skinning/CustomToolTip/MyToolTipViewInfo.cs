/*
 * Measures normal tooltip text, limiting its width to the controller's NormalToolTipMaxWidth when
 * that value is positive.
 */
using System.Drawing;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.Utils.ToolTip.ViewInfo;

namespace SolsaRel.Skinning.CustomToolTip
{
    public class MyToolTipViewInfo : ToolTipViewInfo
    {
        private readonly MyToolTipController _toolTipController;

        public MyToolTipViewInfo(MyToolTipController toolTipController)
        {
            _toolTipController = toolTipController;
        }

        protected override Size CalcTextSize(string text, AppearanceObject appearance)
        {
            if (_toolTipController.NormalToolTipMaxWidth <= 0)
            {
                return base.CalcTextSize(text, appearance);
            }
            // Only the empty string is handled here; it takes no space.
            if (text == string.Empty)
            {
                return Size.Empty;
            }

            // Borrows the shared default graphics for measuring and releases it in finally, so an
            // exception while measuring does not leave it held.
            GraphicsInfo.Default.AddGraphics(null);
            Size result;
            try
            {
                // A multi-line string format plus the maximum width lets the text wrap. For
                // example, with a width of 300, a long line wraps at that width and the height
                // grows.
                result = appearance.CalcTextSize(GraphicsInfo.Default.Cache, appearance.GetStringFormat(TextOptions.DefaultOptionsMultiLine), text, _toolTipController.NormalToolTipMaxWidth).ToSize();
            }
            finally
            {
                GraphicsInfo.Default.ReleaseGraphics();
            }

            return result;
        }
    }
}
