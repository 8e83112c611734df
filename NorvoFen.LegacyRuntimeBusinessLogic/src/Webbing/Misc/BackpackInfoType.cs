using NorvoFen.LegacyRuntimeBase.Sys;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Misc;

/// <summary>
/// Often used with IBackpackInfo to identify the type of property or asset.
/// </summary>
public enum BackpackInfoType
{
	/// <summary>
	/// Unknown type
	/// </summary>
	Unknown = 0,

	/// <summary>
	/// Template neutral web page
	/// </summary>
	Page = 1,

	/// <summary>
	/// Return a page item (article or any other element)
	/// </summary>
	PageItem = 2,

	/// <summary>
	/// Server asset
	/// </summary>
	Asset = 5,
}
