/*
 * Converts between CSS-style padding shorthand strings and Windows Forms Padding values. Padding
 * takes left, top, right and bottom, so the tokens are mapped from CSS order. A zero padding, a
 * blank string or more than four tokens gives null. ToString always writes four values, which
 * FromString reads back through its four-token case.
 */
using System.Windows.Forms;
using Ralvenor.VoyagerLibrary.Common;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Helpers;

internal static class PaddingHelper
{
	public static Padding? FromString(string raw)
	{
		if (string.IsNullOrWhiteSpace(raw))
		{
			return null;
		}

		var arr = raw.Trim().Split([' '], StringSplitOptions.RemoveEmptyEntries);
		// Each count follows CSS shorthand order. One token sets all sides. Two tokens are
		// vertical then horizontal, so "5 10" gives top and bottom 5, left and right 10. Three
		// tokens are top, horizontal and bottom. Four tokens are top, right, bottom and left.
		Padding? padding = arr.Length switch
		{
			1 => new(ConvertHelper.ToInt32(arr[0])),
			2 => new(
				ConvertHelper.ToInt32(arr[1]),
				ConvertHelper.ToInt32(arr[0]),
				ConvertHelper.ToInt32(arr[1]),
				ConvertHelper.ToInt32(arr[0])
			),
			3 => new(
				ConvertHelper.ToInt32(arr[1]),
				ConvertHelper.ToInt32(arr[0]),
				ConvertHelper.ToInt32(arr[1]),
				ConvertHelper.ToInt32(arr[2])
			),
			4 => new(
				ConvertHelper.ToInt32(arr[3]),
				ConvertHelper.ToInt32(arr[0]),
				ConvertHelper.ToInt32(arr[1]),
				ConvertHelper.ToInt32(arr[2])
			),
			_ => null
		};
		if (!padding.HasValue || padding.Value == Padding.Empty)
		{
			return null;
		}

		return padding;
	}

	public static string? ToString(Padding? padding)
	{
		// The output is in top, right, bottom, left order, so an empty padding gives null rather
		// than "0 0 0 0".
		if (padding != null && padding != Padding.Empty)
		{
			return $"{padding.Value.Top} {padding.Value.Right} {padding.Value.Bottom} {padding.Value.Left}";
		}

		return null;
	}
}
