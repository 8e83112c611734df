namespace NorvoFen.RuntimeBusinessLogic.Webbing.PublishingSettings;

/// <summary>
/// Values are fixed and have gaps; Other is -1 and sits outside the range of the rest.
/// </summary>
public enum FileOperationOriginalType
{
	Other = -1,

	Page = 0,

	ImageAsset = 2,
	FileAsset = 3, // or layout image
	Template = 5,
	PlainFileOperation = 6 // from hand
}
