/*
 * Formats dates and time spans as English text. FormatAgo measures the time since a date against
 * the local clock and shows it as one coarse unit through FormatTimeSpanLazy. FormatTimeSpan shows
 * a span as the largest nonzero unit plus the next two smaller units. Both use formatGeneric to
 * choose the singular or plural word and CheckAdd to join parts with commas.
 */
using System;

namespace NorvoFen.RuntimeBase.Sys;

/// <summary>
/// Formats.
/// </summary>
public static class FormattingHelperEnglish
{
	public static string FormatAgo(DateTime date, bool addAgo = true)
	{
		// DateTime.MinValue, or anything at or below it, is shown as "never".
		if (date <= DateTime.MinValue)
		{
			return "never";
		}
		var span = DateTime.Now - date;
		// A date equal to now or in the future gives "seconds".
		if (span.Ticks <= 0)
		{
			return addAgo ? "seconds ago" : "seconds";
		}
		var t2 = FormatTimeSpanLazy(span);
		// Under one minute, FormatMinutes(0) returns an empty string, so a date 30 seconds ago
		// also gives "seconds ago".
		if (string.IsNullOrEmpty(t2) || (t2.Trim().Length <= 0))
		{
			return addAgo ? "seconds ago" : "seconds";
		}
		return addAgo ? (t2 + " ago") : t2;
	}

	private static string FormatTimeSpanLazy(TimeSpan span)
	{
		if (span.Ticks < 0)
		{
			span = new TimeSpan(-span.Ticks);
		}

		// One unit is chosen by thresholds. Example: 10 days gives "1 week", 45 days gives "1
		// month", and 400 days gives "1 year".
		if (span.TotalMinutes < 60)
		{
			return FormatMinutes ((int) span.TotalMinutes);
		}

		if (span.TotalHours < 24)
		{
			return FormatHours ((int) span.TotalHours);
		}
		string t3;  
		double span3 = span.TotalDays;
		
	if (span3 < 7)
	{
		t3 = FormatDays ((int) span.TotalDays);
	}
	else 
	if (span3 < 30)
	{
		// The cast binds before the division, so whole days are divided by 7 using integer
		// division.
		t3 = FormatWeeks ((int) span.TotalDays / 7);
	}
	else
	if (span3 < 365 )
	{
		t3 = FormatMonths ((int) span.TotalDays / 30);
	}
	else
	{
		t3 =FormatYears ((int) span.TotalDays / 365);
	}
	return t3;
	}

	public static string FormatTimeSpan (TimeSpan span)
	{
		// A year counts as 365 days, a month as 30 and a week as 7. Example: 400 days gives 1
		// year, and the 35 days left give 1 month, 0 weeks and 5 days.
		var years = span.Days / 365;
		var months = (span.Days - years * 365) / 30;
		var weeks = (((span.Days - (years * 365)) - (months * 30)) / 7);
		var days = ((span.Days - (years * 365)) - (months * 30)) - (weeks * 7);

		var hours = span.Hours;
		var minutes = span.Minutes;
		var seconds = span.Seconds;

		var yearString = FormatYears (years);
		var monthString = FormatMonths (months);
		var weekString = FormatWeeks (weeks);
		var dayString = FormatDays (days);
		var hourString = FormatHours (hours);
		var minuteString = FormatMinutes (minutes);
		var secondString = FormatSeconds (seconds);

		var result = string.Empty;
		// Example: 400 days shows "1 year, 1 month". The empty week part is dropped, and days are
		// not among the units shown for years.
		if (years > 0)
		{
			result = CheckAdd (result, yearString);
			result = CheckAdd (result, monthString);
			result = CheckAdd (result, weekString);
		}
		else if (months > 0)
		{
			result = CheckAdd (result, monthString);
			result = CheckAdd (result, weekString);
			result = CheckAdd (result, dayString);
		}
		else if (weeks > 0)
		{
			result = CheckAdd (result, weekString);
			result = CheckAdd (result, dayString);
			result = CheckAdd (result, hourString);
		}
		else if (days > 0)
		{
			result = CheckAdd (result, dayString);
			result = CheckAdd (result, hourString);
			result = CheckAdd (result, minuteString);
		}
		else if (hours > 0)
		{
			result = CheckAdd (result, hourString);
			result = CheckAdd (result, minuteString);
		}
		else if (minutes > 0)
		{
			result = CheckAdd (result, minuteString);
			result = CheckAdd (result, secondString);
		}
		else if (seconds > 0)
		{
			result = CheckAdd (result, secondString);
		}
		else
		{
			// Reached only when no component is positive, so every string here is empty.
			result = CheckAdd (result, yearString);
			result = CheckAdd (result, monthString);
			result = CheckAdd (result, weekString);
			result = CheckAdd (result, dayString);
			result = CheckAdd (result, hourString);
			result = CheckAdd (result, minuteString);
			result = CheckAdd (result, secondString);
		}
		if (string.IsNullOrEmpty (result))
		{
			// Because allowZero is set, the raw minute count is printed, so a zero span gives "0
			// minutes".
			result += FormatMinutesZero (minutes);
		}

		return result;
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

	private static string FormatSeconds (int p)
	{
		return formatGeneric (p, "second", "seconds", false);
	}
	
	private static string FormatMinutesZero(int p)
	{
		return formatGeneric(p, "minute", "minutes", true);
	}
	#region Helper
	
	private static string formatGeneric (int p, string singular, string plural, bool allowZero)
	{
		// 1 gives the singular word and larger counts the plural. Zero or a negative count gives
		// an empty string unless allowZero is set.
		return (p > 0) ? ((p == 1) ? ($"{p} {singular}") : ($"{p} {plural}")) : (allowZero ? ($"{p} {plural}") : string.Empty);
	}
	
	private static string CheckAdd (string result, string span)
	{
		// Empty parts are skipped, so no stray separators appear.
		if (!string.IsNullOrEmpty (span))
		{
			if (result.Length > 0)
			{
				result += ", ";
			}

			result += span;
		}

		return result;
	}

	#endregion
}
