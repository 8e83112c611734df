namespace NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.Snapshots;

/// <summary>
/// Describes what has to be done in case of auto applying a layout.
/// </summary>
public enum OverrideAllowApplyLayout
{
	/// <summary>
	/// The layout should be applied. If it is protected, an exception is thrown.
	/// </summary>
	DoNotAllow = 0,

	/// <summary>
	/// The layout should be applied. If it is protected, nothing is done.
	/// </summary>
	DoNotAllowButDoNotThrow = 1,

	/// <summary>
	/// Forces to update the snapshot.
	/// </summary>
	ForceAllow = 2,
}
