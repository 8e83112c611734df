/*
 * Formats elapsed time as English text. FormatAgo measures from DateTime.Now and names only the
 * largest whole unit through FormatTimeSpanLazy; FormatTimeSpan lists the largest nonzero part of
 * a span with up to two smaller parts. Both count 365-day years, 30-day months and 7-day weeks,
 * and share formatGeneric for the wording and CheckAdd for joining.
 */
#region using

using System;

#endregion

namespace NorvoFen.LegacyRuntimeBase.Sys
{
	public static class FormattingHelperEnglish
	{
		/// <summary>
		///   Formats the date provided as '… ago'.
		/// </summary>
		/// <param name="date"> The given date. </param>
		/// <param name="addAgo"> if set to <c>true</c> [add ago]. </param>
		/// <returns> </returns>
		public static string FormatAgo (DateTime date, bool addAgo = true)
		{
			// DateTime.MinValue or earlier reads as never; a date that is now, in the future or
			// less than a minute past gives seconds.
			if (date <= DateTime.MinValue)
				return "never";
			TimeSpan span = DateTime.Now - date;
			if (span.Ticks <= 0)
			{
				if (!addAgo)
					return "seconds";
				return "seconds ago";
			}
			string s = FormatTimeSpanLazy (span);
			if (string.IsNullOrEmpty (s) || s.Trim ().Length <= 0)
			{
				if (!addAgo)
					return "seconds";
				return "seconds ago";
			}
			if (!addAgo) return s;
			return s + " ago";
		}

		/// <summary>
		/// Picks one unit by thresholds; the int cast applies before dividing, so 20 days give 20/7
		/// = 2 weeks and 45 days give 1 month. Spans under a minute yield an empty string.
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
		/// Uses span.Days, Hours and Minutes and ignores seconds. Example: 400 days give years 1,
		/// months 35/30 = 1, weeks 5/7 = 0, days 5, so the result is '1 year, 1 month'; the zero
		/// week part is dropped and days are not shown in the year branch.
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
			else
				if (months > 0)
				{
					r = CheckAdd (r, m);
					r = CheckAdd (r, w);
					r = CheckAdd (r, d);
				}
				else
					if (weeks > 0)
					{
						r = CheckAdd (r, w);
						r = CheckAdd (r, d);
						r = CheckAdd (r, h);
					}
					else
						if (days > 0)
						{
							r = CheckAdd (r, d);
							r = CheckAdd (r, h);
							r = CheckAdd (r, n);
						}
						else
							if (hours > 0)
							{
								r = CheckAdd (r, h);
								r = CheckAdd (r, n);
							}
							else
								if (minutes > 0)
								{
									r = CheckAdd (r, n);
								}
								else
								{
									// Reached when no part is positive, so every part string here
									// is empty and the fallback below applies.
									r = CheckAdd (r, y);
									r = CheckAdd (r, m);
									r = CheckAdd (r, w);
									r = CheckAdd (r, d);
									r = CheckAdd (r, h);
									r = CheckAdd (r, n);
								}
			// A zero span ends here as '0 minutes'.
			if (string.IsNullOrEmpty (r))
				r += FormatMinutesZero (minutes);
			return r;
		}

		private static string FormatYears (int p)
		{
			return formatGeneric (p, "year", "years", false);
		}

		private static string FormatMonths (int p)
		{
			return formatGeneric (p, "month", "months", false);
		}

		private static string FormatWeeks (int p)
		{
			return formatGeneric (p, "week", "weeks", false);
		}

		private static string FormatDays (int p)
		{
			return formatGeneric (p, "day", "days", false);
		}

		private static string FormatHours (int p)
		{
			return formatGeneric (p, "hour", "hours", false);
		}

		private static string FormatMinutes (int p)
		{
			return formatGeneric (p, "minute", "minutes", false);
		}

		private static string FormatMinutesZero (int p)
		{
			return formatGeneric (p, "minute", "minutes", true);
		}

		/// <summary>
		/// Counts of 0 or less give an empty string, which CheckAdd skips, unless allowZero is set;
		/// exactly 1 uses the singular form.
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
