/*
 * Extension methods route to the German formatter when the current UI culture's three-letter
 * Windows language name starts with "de", and to the English formatter otherwise.
 */
using System;
using System.Globalization;

namespace NorvoFen.RuntimeBase.Sys;

/// <summary>
/// Formattiert.
/// </summary>
public static class FormattingHelperLanguageAware
{
	public static string FormatAgo (this DateTime date, bool addAgo = true)
	{
		if (!isGerman)
		{
			return FormattingHelperEnglish.FormatAgo (date, addAgo);
		}

		return FormattingHelperGerman.FormatAgo (date, addAgo);
	}

	public static string FormatTimeSpan (this TimeSpan span)
	{
		if (!isGerman)
		{
			return FormattingHelperEnglish.FormatTimeSpan (span);
		}

		return FormattingHelperGerman.FormatTimeSpan (span);
	}

	private static bool isGerman
	{
		// The culture is read on every call, so a culture change takes effect at once.
		get => CultureInfo.CurrentUICulture.ThreeLetterWindowsLanguageName.ToLowerInvariant ().StartsWith ("de");
	}
}
