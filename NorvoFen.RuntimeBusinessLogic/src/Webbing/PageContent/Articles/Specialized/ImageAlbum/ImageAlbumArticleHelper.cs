namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Specialized.ImageAlbum;

/// <summary>
/// Keys for image album articles; "height", "width" and "margin" are short, generic names that only
/// mean thumbnail sizes within this editor.
/// </summary>
public static class ImageAlbumArticleHelper
{
	//---------------------------------
	// Analyzing global

	public const string KeyAlbumOid = "album";
	/// <summary>
	/// Boolean that chooses slideshow over album display; the keys marked as shared apply in both
	/// modes.
	/// </summary>
	public const string KeySlideShow = "slideshow";
	public const string KeyPrefix = "prefix";
	public const string KeyHeadlineAlign = "headline_align";
	public const string KeyHeadlineLevel = "headline_level";
	public const string KeyHeadlineColor = "headline_color";

	// in shared with KeySlideShow
	public const string KeyTitlePosition = "titleposition";
	public const string KeyTitlePositionValues = "_" + KeyTitlePosition + "_values";

	// in shared with KeySlideShow
	public const string KeyZoom = "zoom";
	public const string KeyZoomValues = "_" + KeyZoom + "_values";

	// in shared with KeySlideShow
	public const string KeyTransition = "transition";
	public const string KeyTransitionValues = "_" + KeyTransition + "_values";

	// for thumbnails
	public const string KeyPreviewMouseOver = "effect";

	// for thumbnails
	public const string KeyPreviewMouseOverValues = "_" + KeyPreviewMouseOver + "_values";

	// for thumbnails
	public const string KeyThumbTitlePosition = "thumbtitleposition";

	// for thumbnails
	public const string KeyThumbTitlePositionValues = "_" + KeyThumbTitlePosition + "_values";

	// for thumbnails
	public const string KeyThumbHeight = "height";

	// for thumbnails
	public const string KeyThumbWidth = "width";

	// for thumbnails
	public const string KeyThumbMargin = "margin";

	// for thumbnails
	public const string KeyImagesPerPage = "imagesPerPage";


	//---------------------------------------------
	// Analyzing in slideshow

	public const string KeyTemplate = "slideshowtemplate";

	// in KeySlideShow global
	public const string KeyTemplateValues = "_" + KeyTemplate + "_values";

	// in Slideshwo global
	public const string KeySlideshowInterval = "slideshowinterval";
}
