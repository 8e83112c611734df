namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets.Images;

/// <summary>
/// Defines the various versions of an image
/// </summary>
public enum ImageFileVersion1
{
	/// <summary>
	/// Foundation-version of the file (unmodified since reading or import)
	/// </summary>
	Foundation = 0,

	/// <summary>
	/// Original version
	/// </summary>
	Original = 1,

	/// <summary>
	/// Working copy of the image file (used for modification in design tool)
	/// </summary>
	WorkingCopy = 2,
}
