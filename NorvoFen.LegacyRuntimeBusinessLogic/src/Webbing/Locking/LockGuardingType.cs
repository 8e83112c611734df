namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Locking;

/// <summary>
/// Describes the type of lock that guards an object.
/// </summary>
public enum LockGuardingType
{
	/// <summary>
	/// Lock guards a page
	/// </summary>
	Page = 0,

	/// <summary>
	/// Lock guards an article
	/// </summary>
	Article = 1,

	/// <summary>
	/// Lock guards a database
	/// </summary>
	Database = 2,

	/// <summary>
	/// Lock guards an asset
	/// </summary>
	Asset = 3,

	/// <summary>
	/// Lock guards an area
	/// </summary>
	Area = 4,

	/// <summary>
	/// Lock guards nothing - only affects attributes that belong to the page
	/// </summary>
	None = 5,
}
