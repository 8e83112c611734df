/*
 * Draws the gradient bar: a skin texture, an optional solid overlay, a horizontal linear gradient
 * built from the stop marks, then a one-pixel border. Paint works out the bar rectangle from the
 * control width and paddings, skips work when the clip area misses it, and hands the unwrapped
 * marks to CorePaint, which can also be called directly with any rectangle and background color.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using SolsaRel.Specialized.Gradient.GradientSelection.BackendInfos;
using SolsaRel.Specialized.Gradient.GradientSelection.BackendDimensions;
using SolsaRel.Specialized.Gradient.GradientSelection.Configuration;
using SolsaRel.Skinning;

namespace SolsaRel.Specialized.Gradient.GradientSelection.BackendPainters
{
	internal static class GradientPainter
	{
		public static void Paint(
			Graphics graphics, 
			Rectangle clipRectangle, 
			int totalWidth, 
			IEnumerable<BackendStopMarkWrapper> stopMarks)
		{
			var drawRect = new Rectangle(
				DimensionInfos.GradientAreaPaddingLeft, 
				0, 
				totalWidth - DimensionInfos.GradientAreaPaddingLeft - DimensionInfos.GradientAreaPaddingRight,
				32);
			// Nothing to repaint when the invalidated region does not touch the bar.
			if (!clipRectangle.IntersectsWith(drawRect))
			{
				return;
			}

			// With null stopMarks only the texture and border are drawn.
			CorePaint(
				graphics,
				drawRect, 
				stopMarks == null ? null : stopMarks.Select(s => s.UnderlyingStopMark).ToList(), 
				null);
		}

		public static void CorePaint(
			Graphics graphics,
			Rectangle drawRect, 
			IList<GradientStopMark> stopMarks,
			Color? backgroundColor)
		{
			// The texture goes down first so the background color and gradient are painted over
			// it.
			using (var textureBrush = new TextureBrush(SkinningResourcesHolder.X56))
			{
				graphics.FillRectangle(textureBrush, drawRect);
			}

			if (backgroundColor.HasValue)
			{
				graphics.FillRectangle(SkinHelper.GetUntranslatedBrush(backgroundColor.Value), drawRect);
			}

			if (stopMarks != null && stopMarks.Any())
			{
				// Copies of the first and last marks are pinned to 0 and 100 because ColorBlend
				// positions must start at 0 and end at 1; e.g. red at 20 and blue at 70 gives
				// positions 0, 0.2, 0.7, 1 with colors red, red, blue, blue.
				var first = stopMarks.First().Clone();
				first.PercentagePosition = 0;
				var last = stopMarks.Last().Clone();
				last.PercentagePosition = 100;

				var normalized = new List<GradientStopMark> {first};
				normalized.AddRange(stopMarks);
				normalized.Add(last);

				var colors = new List<Color>();
				var positions = new List<float>();
				foreach (var stopMark in normalized)
				{
					var position = stopMark.PercentagePosition / 100;
					colors.Add(stopMark.Color);
					positions.Add(position);
				}

				var colorBlend = new ColorBlend
				{
					Colors = colors.ToArray(),
					Positions = positions.ToArray()
				};

				// The brush runs horizontally from the left to the right edge; the two end colors
				// passed here are replaced by InterpolationColors.
				using (var brush = new LinearGradientBrush(
					new Point(drawRect.Left, drawRect.Top),
					new Point(drawRect.Right, drawRect.Top),
					first.Color,
					last.Color))
				{
					brush.InterpolationColors = colorBlend;
					graphics.FillRectangle(brush, drawRect);
				}
			}

			// DrawRectangle covers width + 1 and height + 1 pixels, so shrinking by one keeps the
			// border inside drawRect.
			var borderDrawRect = new Rectangle(
				drawRect.Left,
				drawRect.Top,
				drawRect.Width - 1,
				drawRect.Height - 1);
			graphics.DrawRectangle(SkinHelper.GetUntranslatedPen(DimensionInfos.Colors.GradientBorderColor), borderDrawRect);
		}
	}
}
