namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Locking;

/// <summary>
/// Describes a locking state
/// </summary>
public enum ItemLockState
{
	/// <summary>
	/// Lock was established.
	/// </summary>
	LockWasEstablished = 0,
	/// <summary>
	/// Lock could not be established.
	/// </summary>
	LockCannotBeEstablished = 1,
}
