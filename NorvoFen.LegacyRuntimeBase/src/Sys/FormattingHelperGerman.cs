/*
 * German counterpart of the English formatter with the same arithmetic and branching; only the
 * words differ, and FormatAgo puts 'vor' in front of the text instead of appending 'ago'. Units
 * use the singular and plural forms passed to formatGeneric, giving for example 'vor 2 Stunden' or
 * '1 Jahr, 1 Monat'.
 */
#region using

using System;

#endregion

namespace NorvoFen.LegacyRuntimeBase.Sys
{
	public static class FormattingHelperGerman
	{
		/// <summary>
		///   Formats the date provided as 'vor …'.
		/// </summary>
		/// <param name="date"> The given date. </param>
		/// <param name="addAgo"> if set to <c>true</c> [add ago]. </param>
		/// <returns> </returns>
		public static string FormatAgo (DateTime date, bool addAgo = true)
		{
			// DateTime.MinValue or earlier gives 'nie'; a date that is now, in the future or less
			// than a minute past gives Sekunden.
			if (date <= DateTime.MinValue)
				return "nie";
			TimeSpan span = DateTime.Now - date;
			if (span.Ticks <= 0)
			{
				if (!addAgo)
					return "Sekunden";
				return "vor Sekunden";
			}
			string s = FormatTimeSpanLazy (span);
			if (string.IsNullOrEmpty (s) || s.Trim ().Length <= 0)
			{
				if (!addAgo)
					return "Sekunden";
				return "vor Sekunden";
			}
			if (!addAgo) return s;
			return "vor " + s;
		}

		/// <summary>
		/// Picks only the largest whole unit; the int cast comes before the division, so 45 days
		/// give 45/30 = 1 Monat and 13 days give 1 Woche.
		/// </summary>
		private static string FormatTimeSpanLazy (TimeSpan span)
		{
			if (span.Ticks < 0)
				span = new TimeSpan (-span.Ticks);
			if (span.TotalMinutes < 60)
				return FormatMinutes ((int) span.TotalMinutes);
			if (span.TotalHours < 24)
				return FormatHours ((int) span.TotalHours);
			if (span.TotalDays < 7)
				return FormatDays ((int) span.TotalDays);
			if (span.TotalDays < 30)
				return FormatWeeks ((int) span.TotalDays/7);
			if (span.TotalDays < 365)
				return FormatMonths ((int) span.TotalDays/30);
			return FormatYears ((int) span.TotalDays/365);
		}

		/// <summary>
		/// Splits span.Days into 365-day years, 30-day months and 7-day weeks and shows the largest
		/// nonzero part with its next two smaller parts; seconds are ignored. Example: 3 days, 4
		/// hours and 0 minutes give '3 Tagen, 4 Stunden', the zero minutes being dropped.
		/// </summary>
		public static string FormatTimeSpan (TimeSpan span)
		{
			int years = span.Days/365;
			int months = (span.Days - years*365)/30;
			int weeks = (span.Days - years*365 - months*30)/7;
			int days = span.Days - years*365 - months*30 - weeks*7;
			int hours = span.Hours;
			int minutes = span.Minutes;
			string y = FormatYears (years);
			string m = FormatMonths (months);
			string w = FormatWeeks (weeks);
			string d = FormatDays (days);
			string h = FormatHours (hours);
			string n = FormatMinutes (minutes);
			string r = string.Empty;
			if (years > 0)
			{
				r = CheckAdd (r, y);
				r = CheckAdd (r, m);
				r = CheckAdd (r, w);
			}
			else if (months > 0)
			{
				r = CheckAdd (r, m);
				r = CheckAdd (r, w);
				r = CheckAdd (r, d);
			}
			else if (weeks > 0)
			{
				r = CheckAdd (r, w);
				r = CheckAdd (r, d);
				r = CheckAdd (r, h);
			}
			else if (days > 0)
			{
				r = CheckAdd (r, d);
				r = CheckAdd (r, h);
				r = CheckAdd (r, n);
			}
			else if (hours > 0)
			{
				r = CheckAdd (r, h);
				r = CheckAdd (r, n);
			}
			else if (minutes > 0)
			{
				r = CheckAdd (r, n);
			}
			else
			{
				// Only reached when no part is positive, so each CheckAdd here adds nothing.
				r = CheckAdd (r, y);
				r = CheckAdd (r, m);
				r = CheckAdd (r, w);
				r = CheckAdd (r, d);
				r = CheckAdd (r, h);
				r = CheckAdd (r, n);
			}
			// An empty result falls back to the minute count with zero allowed, so a zero span
			// gives '0 Minuten'.
			if (string.IsNullOrEmpty (r))
				r += FormatMinutesZero (minutes);
			return r;
		}

		private static string FormatYears (int p)
		{
			return formatGeneric (p, "Jahr", "Jahren", false);
		}

		private static string FormatMonths (int p)
		{
			return formatGeneric (p, "Monat", "Monaten", false);
		}

		private static string FormatWeeks (int p)
		{
			return formatGeneric (p, "Woche", "Wochen", false);
		}

		private static string FormatDays (int p)
		{
			return formatGeneric (p, "Tag", "Tagen", false);
		}

		private static string FormatHours (int p)
		{
			return formatGeneric (p, "Stunde", "Stunden", false);
		}

		private static string FormatMinutes (int p)
		{
			return formatGeneric (p, "Minute", "Minuten", false);
		}

		private static string FormatMinutesZero (int p)
		{
			return formatGeneric (p, "Minute", "Minuten", true);
		}

		/// <summary>
		/// Non-positive counts become an empty string unless allowZero is set; exactly 1 uses the
		/// singular.
		/// </summary>
		private static string formatGeneric (int p, string singular, string plural, bool allowZero)
		{
			if (p <= 0)
			{
				if (allowZero)
					return string.Format ("{0} {1}", p, plural);
				return string.Empty;
			}
			if (p == 1)
				return string.Format ("{0} {1}", p, singular);
			return string.Format ("{0} {1}", p, plural);
		}

		/// <summary>
		/// Appends a part with ', ' between parts and ignores empty parts.
		/// </summary>
		private static string CheckAdd (string result, string span)
		{
			if (!string.IsNullOrEmpty (span))
			{
				if (result.Length > 0)
					result += ", ";
				result += span;
			}
			return result;
		}
	}
}
