namespace NorvoFen.LegacyRuntimeBusinessLogic.Rendering.FileOperations;

/// <summary>
/// Describes the operation to execute
/// </summary>
public enum RenderFileOperationType
{
	/// <summary>
	/// Copy file on filesystem
	/// </summary>
	Copy = 0,

	/// <summary>
	/// Delete file on filesystem
	/// </summary>
	Delete = 1,
}
