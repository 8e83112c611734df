/*
 * Holds the image object ID chosen in an image select field.
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Standards.ImageSelect;

public class ImageSelectModel
{
	//
	// Properties
	//
	public string ImageObjectID
	{
		get;
		set;
	}
}
