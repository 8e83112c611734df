/*
 * Splits a flags value into its single-bit members and steps an enum to its next declared value.
 */
using System;
using System.Collections.Generic;

namespace NorvoFen.RuntimeBase.Sys;

public static class EnumHelper
{
	public static IEnumerable<T> DecomposeEnum<T> (T value) where T : struct
	{
		var intValue = (int) (object) value;
		// Example: 6 yields 2, then 4. The loop stops once no set bits remain above the current
		// bit.
		for (var bit = 0; (bit < 0x20) && ((intValue >> bit) != 0); bit++)
		{
			var singleBitValue = 1 << bit;
			if ((singleBitValue & intValue) != 0)
			{
				yield return (T) (object) singleBitValue;
			}
		}
	}


	public static T Weiterschalten<T> (T input) where T : Enum
	{
		var values = (T[]) Enum.GetValues (typeof (T));
		// Values follow Enum.GetValues order, and the last value wraps around to index 0.
		var index = (Array.IndexOf (values, input) + 1) % values.Length;

		return values[index];
	}
}
