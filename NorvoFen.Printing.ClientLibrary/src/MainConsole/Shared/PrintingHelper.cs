/*
 * String helpers: one pair swaps each line break for a literal backslash-n and back, and the other
 * fills {rnd} placeholders from the clock. Null or empty input comes back unchanged.
 */
using System;
using System.Globalization;

namespace MainConsole.Shared
{
	public static class PrintingHelper
	{
		public static string EncodeMultiLine(string text)
		{
			if (!string.IsNullOrEmpty(text))
			{
				return text.Replace(Environment.NewLine, "\\n");
			}
			return text;
		}

		public static string DecodeMultiLine(string text)
		{
			if (!string.IsNullOrEmpty(text))
			{
				// Any literal backslash-n also becomes a line break, even one that was in the text
				// before encoding.
				return text.Replace("\\n", Environment.NewLine);
			}
			return text;
		}

		public static string ReplaceRandom(string text)
		{
			if (!string.IsNullOrEmpty(text))
			{
				// The tick count is read once, so every {rnd} in a single call gets the same
				// number.
				return text.Replace("{rnd}", getRandomNumber().ToString(CultureInfo.InvariantCulture));
			}
			return text;
		}

		private static long getRandomNumber()
		{
			return DateTime.Now.Ticks;
		}
	}
}
