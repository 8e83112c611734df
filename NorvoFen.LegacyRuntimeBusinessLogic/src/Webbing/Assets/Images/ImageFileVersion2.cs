namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets.Images;

/// <summary>
/// Defines the various versions of an image
/// </summary>
public enum ImageFileVersion2
{
	/// <summary>
	/// Original version
	/// </summary>
	Original = 1,
	/// <summary>
	/// Working copy of the image file (used for modification in design tool)
	/// </summary>
	WorkingCopy = 2,
}
