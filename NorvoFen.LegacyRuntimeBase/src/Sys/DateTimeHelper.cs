/*
 * Accepts only dates strictly between the MinDate and MaxDate bounds; a value equal to either
 * bound counts as invalid.
 */
using System;

namespace NorvoFen.LegacyRuntimeBase.Sys
{
	public static class DateTimeHelper
	{
		private static readonly DateTime MinDate = new DateTime (1900, 1, 1);
		private static readonly DateTime MaxDate = new DateTime (2100, 1, 1);

		public static bool IsDateValid (DateTime date)
		{
			return date > MinDate && date < MaxDate;
		}
	}
}
