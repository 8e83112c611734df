namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets.Images;

/// <summary>
/// Defines the various versions of an image
/// </summary>
public enum ImageFileVersion3
{
	/// <summary>
	/// Working copy of the image file (used for modification in design tool)
	/// </summary>
	WorkingCopy = 2,
	/// <summary>
	/// Generated for overlay with additional image workings
	/// </summary>
	ContentCopy = 3,
}
