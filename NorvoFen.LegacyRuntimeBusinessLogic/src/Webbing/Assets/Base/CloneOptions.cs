namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets.Base;

/// <summary>
/// Describes various options for cloning
/// </summary>
public enum CloneOptions
{
	/// <summary>
	/// The normal behaviour
	/// </summary>
	None = 0,

	/// <summary>
	/// No copying of the underlying physical file
	/// </summary>
	NoPhysicalFile = 1,
}
