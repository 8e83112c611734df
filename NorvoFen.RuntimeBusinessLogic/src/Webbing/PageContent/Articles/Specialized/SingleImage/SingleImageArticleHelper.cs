/*
 * Value keys and fixed strings for the single image article. Each _values key wraps its base key
 * as _key_values, so KeyLightBoxValues is _lightbox_values. The effect key is the same string
 * ImageAlbumArticleHelper uses for its preview mouse-over.
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Specialized.SingleImage;

public static class SingleImageArticleHelper
{
	public const string KeyImageOid = "image";
	public const string KeyLightBox = "lightbox";
	public const string KeyLightBoxMouseOver = "effect";
	public const string KeyLightBoxValues = $"_{KeyLightBox}_values";
	public const string KeyLightBoxMouseOverValues = $"_{KeyLightBoxMouseOver}_values";
	public const string KeyClickUrl = "clickurl";
	public const string KeyClickTarget = "clicktarget";
	public const string KeyClickNoFollow = "clicknofollow";

	public const string StyleName = "SingleImage";

	public const string UrlValueForExpand = "url";
	public const string NoActionValue = "off";
}
