/*
 * Clamps float and int values into a range, swapping min and max first when given in reverse, so 5
 * clamped to (10, 0) stays 5 and 12 becomes 10.
 */
namespace NorvoFen.ImageEditing.Core.Special.ZoomPanBusinessLogic
{
	/// <summary />
	public static class NumberExtensions
	{
		#region float

		/// <summary />
		public static float EnsureInsideLimits(this float value, float min, float max)
		{
			if (min > max)
			{
				(min, max) = (max, min);
			}
			if (value < min)
			{
				return min;
			}
			if (value > max)
			{
				return max;
			}
			return value;
		}

		#endregion float

		#region int

		/// <summary />
		public static int EnsureInsideLimits(this int value, int min, int max)
		{
			if (min > max)
			{
				(min, max) = (max, min);
			}
			if (value < min)
			{
				return min;
			}
			if (value > max)
			{
				return max;
			}
			return value;
		}

		#endregion int
	}
}
