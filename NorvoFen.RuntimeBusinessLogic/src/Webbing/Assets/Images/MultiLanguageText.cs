/*
 * Holds a language code paired with a text and compares such pairs, or lists of them, with
 * null-tolerant equality. In both values, null and empty strings count as equal.
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images
{
	internal sealed class MultiLanguageText
	{
		public string? Language2 { get; set; }
		public string? Text { get; set; }
		public MultiLanguageText() {
		}
	}
	internal static class MultiLanguageTextExtensions
	{
		public static bool IsSame(this MultiLanguageText? a, MultiLanguageText? b)
		{
			if (a == null && b == null)
				return true;
			if (a == null || b == null)
				return false;
			return ((a.Language2 ?? string.Empty) == (b.Language2 ?? string.Empty)) && ((a.Text ?? string.Empty) == (b.Text ?? string.Empty));
		}
		public static bool IsSame(this IList<MultiLanguageText>? a, IList<MultiLanguageText>? b)
		{
			if (a == null && b == null)
				return true;
			if (a == null || b == null)
				return false;
			if (a.Count != b.Count)
				return false;
			// Order is ignored and duplicates are not counted. With equal counts, [A, A] against
			// [A, B] returns true because each item of a finds a match in b.
			return a.All(aa => b.Any(bb => bb.IsSame(aa)));
		}
	}
}
