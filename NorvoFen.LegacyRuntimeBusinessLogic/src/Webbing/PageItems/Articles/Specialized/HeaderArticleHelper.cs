/*
 * Key names for a header article's settings; some keys are format strings indexed per header.
 */
namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Articles.Specialized;

public static class HeaderArticleHelper
{
	public const string KeyDuration = "duration";

	public const string KeyEffect = "effect";

	public const string KeyAutoPlay = "autoplay";

	public const string KeyHeaderCount = "header-count";

	/// <summary>
	/// Format with an index: string.Format(KeyHeaderTitle, 2) yields "header-title-2".
	/// </summary>
	public const string KeyHeaderTitle = "header-title-{0}";

	public const string KeyHeaderDescription = "header-description-{0}";

	public const string KeyHeaderImageOid = "header-image-{0}";
}
