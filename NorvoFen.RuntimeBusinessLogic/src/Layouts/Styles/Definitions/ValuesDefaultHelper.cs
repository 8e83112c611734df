/*
 * Holds the separators for list values: "|" within a pair and Environment.NewLine between pairs.
 */
namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions;

public static class ValuesDefaultHelper
{
	public const string PairSeparator = "|";
	public static readonly string PairsSeparator = Environment.NewLine;
}
