/*
 * Measures text with a DevExpress GraphicsCache, driven by a MeasureTextInformation, and returns a
 * MeasureTextResult. Empty text returns a zero size before any check. Otherwise a font, a maximum
 * width and either a Graphics or a control with a handle are required. A Graphics the caller
 * supplies is used and left open; one created from the control is disposed afterwards.
 */
using System;
using System.Drawing;
using DevExpress.Utils.Drawing;

namespace SolsaRel.General.TextMeasurement
{
    public static class TextMeasuringController
    {
        public static MeasureTextResult MeasureText(MeasureTextInformation information)
        {
            var result = new MeasureTextResult();
            doMeasureText(information, result);
            return result;
        }

        private static void doMeasureText(MeasureTextInformation information, MeasureTextResult result)
        {
            // Null or empty text gives a 0x0 size even when font, width or drawing surface are
            // missing, and IsCropped stays null.
            if (string.IsNullOrEmpty(information.Text))
            {
                result.Size = new Size();
                return;
            }
            if (information.Font == null)
                throw new ArgumentNullException();
            if (!information.MaxWidth.HasValue)
                throw new ArgumentNullException();

            if (information.Control == null && information.Graphics == null)
                throw new ArgumentNullException();
            if (information.Control != null && !information.Control.IsHandleCreated)
                throw new Exception("No control handle (yet).");

            // When both are set, the supplied Graphics wins over the control.
            var g = information.Graphics ?? information.Control.CreateGraphics();
            GraphicsCache cache;
            bool crop;
            try
            {
                cache = new GraphicsCache(g);

                // With no height limit, only the width wraps the text and no crop flag is
                // produced. A missing Format becomes a new default StringFormat on each call.
                if (!information.MaxHeight.HasValue)
                    result.Size = Size.Round(cache.CalcTextSize(information.Text,
                                                                        information.Font,
                                                                        information.Format ?? new StringFormat(),
                                                                        information.MaxWidth.Value));
                else if (information.MaxHeight.HasValue)
                {
                    // Size.Round rounds each float dimension to whole pixels: 120.6 x 14.4 becomes
                    // 121 x 14.
                    result.Size = Size.Round(cache.CalcTextSize(information.Text,
                                                                        information.Font,
                                                                        information.Format ?? new StringFormat(),
                                                                        information.MaxWidth.Value,
                                                                        information.MaxHeight.Value, out crop));
                    result.IsCropped = crop;
                }
            }
            finally
            {
                // Only a Graphics this method created is disposed; a caller's Graphics stays the
                // caller's to release.
                if (information.Graphics == null)
                    g.Dispose();
            }
        }
    }
}
