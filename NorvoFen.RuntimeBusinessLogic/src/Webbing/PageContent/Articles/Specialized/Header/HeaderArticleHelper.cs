/*
 * Key names under which a sliding page header article stores its settings. The {0} keys are
 * composite format strings filled with a header index, so string.Format(KeyHeaderTitleText, 2)
 * gives header-title-2.
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Specialized.Header;

public static class HeaderArticleHelper
{
	public const string KeyDuration = "duration";
	public const string KeyEffect = "effect";
	public const string KeyAutoPlay = "autoplay";
	public const string KeyEffectValues = "_effect_values";
	public const string KeyHeaderCount = "header-count";
	public const string KeyHeaderTitleText = "header-title-{0}";
	public const string KeyHeaderTitleLevel = "header-title-level-{0}";
	public const string KeyHeaderTitleAlign = "header-title-align-{0}";
	public const string KeyHeaderTitleColor = "header-title-color-{0}";
	public const string KeyHeaderDescription = "header-description-{0}";
	public const string KeyHeaderImageOid = "header-image-{0}";
	public const string KeyHeaderImageClickUrl = "header-image-clickurl-{0}";
	/// <summary>
	/// Built from the unformatted URL key, so the result still holds {0} and is formatted the same
	/// way: index 3 gives header-image-clickurl-3_target.
	/// </summary>
	public const string KeyHeaderImageClickTarget = $"{KeyHeaderImageClickUrl}_target";
	public const string KeyHeaderImageClickNoFollow = $"{KeyHeaderImageClickUrl}_nofollow";
	public const string AttributeKeyHeaderCropVerticalAlignmentGlobal = "header-image-crop-valign";
	/// <summary>
	/// Per-header variant of the global crop key: index 1 gives header-image-crop-valign-1.
	/// </summary>
	public const string AttributeKeyHeaderCropVerticalAlignmentLocal = AttributeKeyHeaderCropVerticalAlignmentGlobal + "-{0}";
}
