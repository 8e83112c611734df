using System;
using System.Globalization;
using Ralvenor.VoyagerLibrary.Common;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Core;

public static class FieldLayoutMagicValues
{
	public const double OneLineHeight = -1.0;

	public const double OneLineDistance = -2.0;

	public const double OneColumnDistance = -3.0;

	public const double Auto = -4.0;

	public const double OneHunderedPercent = -5.0;

	public const double LabelYOffsetForOneRow = -6.0;

	public static bool IsMagic(double v)
	{
		return v < 0.0;
	}

	internal static double ToDouble(string input, double def = 0.0, IFieldLayoutSimpleExpressionEvaluator expressionEvaluator = null)
	{
		if (string.IsNullOrEmpty(input))
		{
			return def;
		}
		if (ConvertHelper.IsDouble(input, CultureInfo.InvariantCulture, NumberStyles.Float | NumberStyles.AllowThousands | NumberStyles.AllowTrailingSign))
		{
			return ConvertHelper.ToDouble(input, CultureInfo.InvariantCulture, NumberStyles.Float | NumberStyles.AllowThousands | NumberStyles.AllowTrailingSign);
		}
		// Keywords are only compared, via EqualsNoCase, after the numeric parse fails; for example
		// "100%" becomes OneHunderedPercent (-5).
		if (input.EqualsNoCase("100%"))
		{
			return -5.0;
		}
		if (input.EqualsNoCase("OneLineHeight"))
		{
			return -1.0;
		}
		if (input.EqualsNoCase("OneLineDistance"))
		{
			return -2.0;
		}
		if (input.EqualsNoCase("OneColumnDistance"))
		{
			return -3.0;
		}
		if (input.EqualsNoCase("Auto"))
		{
			return -4.0;
		}
		if (input.EqualsNoCase("LabelYOffsetForOneRow"))
		{
			return -6.0;
		}
		// The text after "=" goes to the evaluator, and its string result is converted with the
		// same number styles. Input that matches nothing throws. The def value is used only for
		// null or empty input.
		if (input.StartsWithNoCase("="))
		{
			if (expressionEvaluator == null)
			{
				throw new ArgumentNullException("expressionEvaluator", "Formel angegeben, Formel-Evaluator ist jedoch NULL.");
			}
			return ConvertHelper.ToDouble(expressionEvaluator.Evaluate(input.Substring("=".Length)), NumberStyles.Float | NumberStyles.AllowThousands | NumberStyles.AllowTrailingSign);
		}
		throw new ArgumentOutOfRangeException("input", input, "Unerwartete Eingabezeichenfolge.");
	}
}
