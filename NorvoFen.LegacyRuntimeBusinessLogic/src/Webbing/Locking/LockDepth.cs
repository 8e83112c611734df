namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Locking;

/// <summary>
/// Defines how deep a folder are lockes will be continued to lock.
/// </summary>
public enum LockDepth
{
	/// <summary>
	/// Will lock the folder and its contents.
	/// </summary>
	Deep = 0,
	/// <summary>
	/// Will lock the folder only and none of its contents.
	/// </summary>
	Shallow = 1,
}
