/*
 * Extension helpers for BackendStopMarkWrapper: deep-ish copying, mapping a stop mark's percentage
 * position to a pixel rectangle inside the padded gradient area, and equality and change checks.
 * Clone builds on CopyFrom, and the two WasChanged overloads simply negate the matching IsEqualTo
 * overloads. Equality compares only color and position, so state and tags never count as a change.
 */
using System.Drawing;
using SolsaRel.Specialized.Gradient.GradientSelection.Configuration;
using SolsaRel.Specialized.Gradient.GradientSelection.BackendDimensions;

namespace SolsaRel.Specialized.Gradient.GradientSelection.BackendInfos
{
	internal static class BackendStopMarkWrapperExtensions
	{
		public static BackendStopMarkWrapper Clone(this BackendStopMarkWrapper stopMark)
		{
			var backendStopMarkWrapper = new BackendStopMarkWrapper();
			// CopyFrom gives the copy its own new GradientStopMark, so later edits to the clone's
			// color or position leave the source wrapper untouched.
			backendStopMarkWrapper.CopyFrom(stopMark);
			return backendStopMarkWrapper;
		}

		public static void CopyFrom(this BackendStopMarkWrapper stopMark, BackendStopMarkWrapper copyFrom)
		{
			stopMark.State = copyFrom.State;
			stopMark.Tag = copyFrom.Tag;
			stopMark.UnderlyingStopMark = new GradientStopMark
			{
				Color = copyFrom.UnderlyingStopMark.Color,
				PercentagePosition = copyFrom.UnderlyingStopMark.PercentagePosition,
				Tag = copyFrom.UnderlyingStopMark.Tag
			};
		}

		public static Rectangle GetDrawRect(this BackendStopMarkWrapper stopMark, int totalWidth)
		{
			// The position is taken over the inner width between the paddings, e.g. with left
			// padding L, right padding R, totalWidth 400 and position 50, the mark's center is L +
			// 0.5 × (400 − L − R).
			totalWidth -= DimensionInfos.GradientAreaPaddingLeft + DimensionInfos.GradientAreaPaddingRight;
			var percentageLength = DimensionInfos.GradientAreaPaddingLeft +
				(stopMark.UnderlyingStopMark.PercentagePosition/100)*
				totalWidth;
			// The mark is centered on that point; the (int) cast truncates the fraction. The
			// rectangle starts at y 33, below the 32-high bar that GradientPainter.Paint fills
			// from y 0.
			var drawRectLeft = percentageLength - (DimensionInfos.StopMarkWidth/2.0f);

			return new Rectangle(
				(int) drawRectLeft,
				33,
				DimensionInfos.StopMarkWidth,
				DimensionInfos.StopMarkHeight);
		}

		/// <summary>
		/// A wrapper with no underlying mark is treated the same as a null wrapper.
		/// </summary>
		private static bool IsEmpty(this BackendStopMarkWrapper one)
		{
			return one == null || one.UnderlyingStopMark == null;
		}

		private static bool IsEmpty(this GradientStopMark one)
		{
			return one == null;
		}

		/// <summary>
		/// Two empty values compare equal, one empty and one filled do not, otherwise the
		/// underlying marks decide.
		/// </summary>
		public static bool IsEqualTo(this BackendStopMarkWrapper one, BackendStopMarkWrapper two)
		{
			if (one.IsEmpty() && two.IsEmpty())
			{
				return true;
			}

			if (one.IsEmpty() || two.IsEmpty())
			{
				return false;
			}

			return one.IsEqualTo(two.UnderlyingStopMark);
		}

		public static bool IsEqualTo(this BackendStopMarkWrapper one, GradientStopMark two)
		{
			if (one.IsEmpty() && two.IsEmpty())
			{
				return true;
			}

			if (one.IsEmpty() || two.IsEmpty())
			{
				return false;
			}

			// State and Tag are ignored; positions closer than 0.001 count as equal to absorb
			// float rounding.
			return one.UnderlyingStopMark.Color == two.Color && 
				System.Math.Abs(one.UnderlyingStopMark.PercentagePosition - two.PercentagePosition) < 0.001f;
		}

		public static bool WasChanged(
			this BackendStopMarkWrapper before,
			BackendStopMarkWrapper after)
		{
			return !before.IsEqualTo(after);
		}

		public static bool WasChanged(
			this BackendStopMarkWrapper before,
			GradientStopMark after)
		{
			return !before.IsEqualTo(after);
		}
	}
}
