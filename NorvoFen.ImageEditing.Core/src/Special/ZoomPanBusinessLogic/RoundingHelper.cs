using System.Drawing;

namespace NorvoFen.ImageEditing.Core.Special.ZoomPanBusinessLogic
{
	/// <summary>
	/// It adds a tolerance of 1 to width and height according to suggested size for the rounding magic.
	/// </summary>
	internal static class RoundingHelper
	{
		private const int kINTERNAL_TOLERANCE = 1;

		public static Size RoundTolerant(this Size sizeToRound, Size idealSize, int tolerance = kINTERNAL_TOLERANCE)
		{
			// Only a shortfall of exactly the tolerance is corrected. Larger sizes and other
			// differences are returned unchanged, and each axis is handled on its own.
			if (sizeToRound.Width == idealSize.Width - tolerance)
			{
				sizeToRound.Width = idealSize.Width;
			}
			if (sizeToRound.Height == idealSize.Height - tolerance)
			{
				sizeToRound.Height = idealSize.Height;
			}
			return sizeToRound;
		}
	}
}
