namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets.Images;

/// <summary>
/// Defines the various versions of an image
/// </summary>
public enum ImageFileVersion4
{
	/// <summary>
	/// Foundation-version of the file (unmodified since reading or import)
	/// </summary>
	Foundation = 0,
}
