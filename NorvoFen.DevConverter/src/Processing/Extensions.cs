/*
 * Helpers for the conversion log: they join exception or string lists into one text block and call
 * a log delegate that may be null.
 */
namespace NorvoFen.DevConverter.Processing;

using System;
using System.Collections.Generic;
using System.Text;

internal static class ExceptionExtensions
{
	public static string AsString(this IEnumerable<Exception> list)
	{
		if (list == null) { return string.Empty; }

		StringBuilder result = new StringBuilder();

		foreach (Exception e in list)
		{
			result.AppendLine(e.ToString());
			result.AppendLine();
		}

		// Each item is followed by an empty line, and Trim removes the trailing newlines, so items
		// "a" and "b" give "a", a blank line, "b"; null or empty input gives an empty string.
		return result.ToString().Trim();
	}

	public static string AsString(this IEnumerable<string> list)
	{
		if (list == null) { return string.Empty; }

		StringBuilder result = new StringBuilder();

		foreach (string line in list)
		{
			result.AppendLine(line);
			result.AppendLine();
		}

		return result.ToString().Trim();
	}
}

internal static class LoggingExtensions
{
	/// <summary>
	/// Called with no arguments it passes null text and an empty args array, which Processor uses
	/// for spacing lines.
	/// </summary>
	public static void LogLine(this LogLineDelegate del, string text = null, params object[] args)
	{
		if (del != null) { del(text, args); }
	}
}
