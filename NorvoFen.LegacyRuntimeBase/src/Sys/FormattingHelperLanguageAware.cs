#region using

using System;

#endregion

namespace NorvoFen.LegacyRuntimeBase.Sys
{
	public static class FormattingHelperLanguageAware
	{
		/// <summary>
		/// German only when the three-letter Windows language name of the current UI culture starts
		/// with "de", for example "deu". Every other language gets English. It is read again on
		/// each call.
		/// </summary>
		private static bool isGerman
		{
			get
			{
				string cultueName =
					System.Globalization.CultureInfo.CurrentUICulture.ThreeLetterWindowsLanguageName.ToLowerInvariant ();
				return cultueName.StartsWith ("de");
			}
		}

		/// <summary>
		///   Formats the date provided as '… ago' in the language of the current UI culture.
		/// </summary>
		/// <param name="date"> The given date. </param>
		/// <param name="addAgo"> if set to <c>true</c> [add ago]. </param>
		/// <returns> </returns>
		public static string FormatAgo (DateTime date, bool addAgo = true)
		{
			// Both helpers take the same arguments, so callers never see which language was
			// picked.
			if (!isGerman)
				return FormattingHelperEnglish.FormatAgo (date, addAgo);
			return FormattingHelperGerman.FormatAgo (date, addAgo);
		}

		public static string FormatTimeSpan (TimeSpan span)
		{
			if (!isGerman)
				return FormattingHelperEnglish.FormatTimeSpan (span);
			return FormattingHelperGerman.FormatTimeSpan (span);
		}
	}
}
