/*
 * Turns time spans and past timestamps into German text in three ways: as one rough unit, as a
 * calendar-style phrase, or as a breakdown of up to three units. FormatAgo and FormatAgoDays take
 * the gap between a timestamp and a reference time and pass it to FormatTimeSpanLazy or
 * FormatTimeSpanLazyDays, which choose one unit by thresholds. Every unit string comes from
 * formatGeneric through the small formatX wrappers, and FormatTimeSpan joins its parts with
 * checkAdd. Units have fixed lengths, with a month as 30 days and a year as 365 days, so results
 * are approximate.
 */
using System;

namespace NorvoFen.BackendRuntime.Code
{
    public class DateTimeHelper
    {
        public static string FormatTimeSpanLazy(TimeSpan span)
        {
            // A negative span is mirrored, so a gap of the same size gives the same text in either
            // direction. The threshold checks below assume a non-negative span.
            if (span.Ticks < 0)
            {
                span = new TimeSpan(-span.Ticks);
            }

            // Thresholds are tested from the smallest unit up, and each branch truncates. For
            // example, 90 minutes has TotalHours 1.5, which is cast to 1 and returns "1 Stunde".
            // Under one minute the cast yields 0 and formatGeneric returns an empty string.
            if (span.TotalMinutes < 60)
            {
                return formatMinutes((int)span.TotalMinutes);
            }

            if (span.TotalHours < 24)
            {
                return formatHours((int)span.TotalHours);
            }

            if (span.TotalDays < 7)
            {
                return formatDays((int)span.TotalDays);
            }

            if (span.TotalDays < 30)
            {
                // The cast binds before the division, so whole days are divided as integers: 29
                // days gives 4 weeks.
                return formatWeeks((int)span.TotalDays / 7);
            }

            if (span.TotalDays < 365)
            {
                // Example: 45 days fails the 30-day test and passes the 365-day test, and 45 / 30
                // gives "1 Monat".
                return formatMonths((int)span.TotalDays / 30);
            }

            return formatYears((int)span.TotalDays / 365);
        }

        public static string FormatTimeSpanLazyDays(TimeSpan span)
        {
            if (span.Ticks < 0)
            {
                span = new TimeSpan(-span.Ticks);
            }

            // Anything under a full day gives an empty string, which FormatAgoDays turns into
            // "heute".
            if (span.TotalMinutes < 60)
            {
                return string.Empty;
            }

            if (span.TotalHours < 24)
            {
                return string.Empty;
            }

            if (span.TotalDays < 7)
            {
                // Days run from 1 to 6 here. Counts 1 and 2 get fixed words, and 3 to 6 get "vor"
                // plus the count.
                int days = (int)span.TotalDays;
                if (days == 1)
                {
                    return "gestern";
                }
                if (days == 2)
                {
                    return "vorgestern";
                }
                return "vor " + formatDays((int)span.TotalDays);
            }

            if (span.TotalDays < 30)
            {
                // Spans of 7 to 29 days give 1 to 4 weeks, so only 3 and 4 reach the generic form.
                int weeks = (int)span.TotalDays / 7;
                if (weeks == 1)
                {
                    return "letzte Woche";
                }
                if (weeks == 2)
                {
                    return "vorletzte Woche";
                }
                return "vor " + formatWeeks((int)span.TotalDays / 7);
            }

            if (span.TotalDays < 365)
            {
                int months = (int)span.TotalDays / 30;
                if (months == 1)
                {
                    return "letzten Monat";
                }
                if (months == 2)
                {
                    return "vorletzten Monat";
                }
                return "vor " + formatMonths((int)span.TotalDays / 30);
            }

            // Example: 400 days gives 1 and the fixed one-year phrase, while 1100 days gives 3 and
            // returns "vor 3 Jahren".
            int years = (int)span.TotalDays / 365;
            if (years == 1)
            {
                return "letztes Jahr";
            }
            if (years == 2)
            {
                return "vorletztes Jahr";
            }
            return "vor " + formatYears((int)span.TotalDays / 365);
        }

        /// <summary>
        /// Splits the day count greedily into 365-day years, 30-day months, 7-day weeks and
        /// leftover days. It then shows the largest non-zero unit and the next two smaller ones,
        /// and drops seconds. Example: 400 days and 5 hours gives 1 year, and the 35 leftover days
        /// become 1 month, 0 weeks and 5 days. The year branch prints "1 Jahr, 1 Monat", because
        /// the empty weeks part is skipped and days are not in that branch.
        /// </summary>
        public static string FormatTimeSpan(TimeSpan span)
        {
            int years = span.Days / 365;
            int months = (span.Days - years * 365) / 30;
            int weeks = (span.Days - years * 365 - months * 30) / 7;
            int days = span.Days - years * 365 - months * 30 - weeks * 7;
            int hours = span.Hours;
            int minutes = span.Minutes;

            string sYears = formatYears(years);
            string sMonths = formatMonths(months);
            string sWeeks = formatWeeks(weeks);
            string sDays = formatDays(days);
            string sHours = formatHours(hours);
            string sMinutes = formatMinutes(minutes);

            string result = string.Empty;

            if (years > 0)
            {
                result = checkAdd(result, sYears);
                result = checkAdd(result, sMonths);
                result = checkAdd(result, sWeeks);
            }
            else
                if (months > 0)
                {
                    result = checkAdd(result, sMonths);
                    result = checkAdd(result, sWeeks);
                    result = checkAdd(result, sDays);
                }
                else
                    if (weeks > 0)
                    {
                        result = checkAdd(result, sWeeks);
                        result = checkAdd(result, sDays);
                        result = checkAdd(result, sHours);
                    }
                    else
                        if (days > 0)
                        {
                            result = checkAdd(result, sDays);
                            result = checkAdd(result, sHours);
                            result = checkAdd(result, sMinutes);
                        }
                        else
                            if (hours > 0)
                            {
                                result = checkAdd(result, sHours);
                                result = checkAdd(result, sMinutes);
                            }
                            else
                                if (minutes > 0)
                                {
                                    result = checkAdd(result, sMinutes);
                                }
                                else
                                {
                                    // This branch is reached only when no unit is positive. Every
                                    // part is then empty, so nothing is added and the fallback
                                    // below produces the text.
                                    result = checkAdd(result, sYears);
                                    result = checkAdd(result, sMonths);
                                    result = checkAdd(result, sWeeks);
                                    result = checkAdd(result, sDays);
                                    result = checkAdd(result, sHours);
                                    result = checkAdd(result, sMinutes);
                                }

            if (string.IsNullOrEmpty(result))
            {
                // This makes the result non-empty: a zero span comes out as "0 Minuten".
                result += formatMinutesZero(minutes);
            }

            return result;
        }

        private static string formatYears(int p)
        {
            return formatGeneric(p, "Jahr", "Jahren", false);
        }

        private static string formatMonths(int p)
        {
            return formatGeneric(p, "Monat", "Monaten", false);
        }

        private static string formatWeeks(int p)
        {
            return formatGeneric(p, "Woche", "Wochen", false);
        }

        private static string formatDays(int p)
        {
            return formatGeneric(p, "Tag", "Tagen", false);
        }

        private static string formatHours(int p)
        {
            return formatGeneric(p, "Stunde", "Stunden", false);
        }

        private static string formatMinutes(int p)
        {
            return formatGeneric(p, "Minute", "Minuten", false);
        }

        private static string formatMinutesZero(int p)
        {
            return formatGeneric(p, "Minute", "Minuten", true);
        }

        /// <summary>
        /// A count of zero or less gives an empty string so the caller can drop that unit. If
        /// allowZero is set, it gives the number with the plural instead. A count of exactly 1
        /// takes the singular, and any other count takes the plural.
        /// </summary>
        private static string formatGeneric(int p, string singular, string plural, bool allowZero)
        {
            if (p <= 0)
            {
                return allowZero ? string.Format("{0} {1}", p, plural) : string.Empty;
            }

            if (p == 1)
            {
                return string.Format("{0} {1}", p, singular);
            }

            return string.Format("{0} {1}", p, plural);
        }

        /// <summary>
        /// Adds a part, with a ", " separator only when the text so far is non-empty, and skips
        /// empty parts so that dropped units leave no stray commas.
        /// </summary>
        private static string checkAdd(string result, string span)
        {
            if (!string.IsNullOrEmpty(span))
            {
                if (result.Length > 0)
                {
                    result += ", ";
                }

                result += span;
            }

            return result;
        }

        public static string FormatAgo(DateTime time, DateTime refTime)
        {
            // DateTime.MinValue, the default of an unset DateTime, counts as never having
            // happened.
            if (time <= DateTime.MinValue)
            {
                return "niemals";
            }
            TimeSpan diff = refTime - time;
            // A timestamp equal to or later than the reference time is reported as just now.
            if (diff.Ticks <= 0)
            {
                return "gerade eben";
            }

            string formatted = FormatTimeSpanLazy(diff);
            // Gaps under one minute come back empty from the lazy formatter and end up here.
            if (string.IsNullOrEmpty(formatted) || formatted.Trim().Length <= 0)
            {
                return "gerade eben";
            }

            return "vor " + formatted;
        }

        public static string FormatAgoDays(DateTime time, DateTime refTime)
        {
            if (time <= DateTime.MinValue)
            {
                return "niemals";
            }
            TimeSpan diff = refTime - time;
            if (diff.Ticks <= 0)
            {
                return "heute";
            }

            // Unlike FormatAgo, this adds no prefix, because FormatTimeSpanLazyDays already
            // returns a full phrase.
            string formatted = FormatTimeSpanLazyDays(diff);
            if (string.IsNullOrEmpty(formatted) || formatted.Trim().Length <= 0)
            {
                return "heute";
            }

            return formatted;
        }
    }
}
