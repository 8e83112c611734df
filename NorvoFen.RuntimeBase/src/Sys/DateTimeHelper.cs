/*
 * A date is valid only when it lies strictly between MinDate and MaxDate; a null date compares
 * false, so it is invalid.
 */
using System;

namespace NorvoFen.RuntimeBase.Sys;

public static class DateTimeHelper
{
	public static double ToleranceSeconds => 5;

	private static readonly DateTime MinDate = new (1900, 1, 1);
	private static readonly DateTime MaxDate = new (8888, 1, 1);

	public static bool IsDateValid (DateTime? date)
	{
		return (date > MinDate) && (date < MaxDate);
	}
}
