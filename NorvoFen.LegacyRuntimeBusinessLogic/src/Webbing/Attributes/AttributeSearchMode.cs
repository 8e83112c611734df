namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Attributes;

/// <summary>
/// Descibes whether an operation has to look on a higher level for attributes
/// </summary>
public enum AttributeSearchMode
{
	/// <summary>
	/// Search in parent folders and global attribute store
	/// </summary>
	SearchInheritance = 0,
	/// <summary>
	/// Do not search inheritance
	/// </summary>
	DoNotSearchInheritance = 1,
}
