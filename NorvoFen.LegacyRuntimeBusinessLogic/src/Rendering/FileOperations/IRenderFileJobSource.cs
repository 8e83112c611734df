using ZetaLongPaths;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Rendering.FileOperations;

/// <summary>
/// The source of a file rendering job
/// </summary>
public interface IRenderFileJobSource
{
	/// <summary>
	/// WebProject of the job source
	/// </summary>
	WebProject WebProject { get; }

	/// <summary>
	/// Original-ID of the job source
	/// </summary>
	int OriginalID { get; }

	/// <summary>
	/// User readable file name of the job source
	/// </summary>
	string UserReadableName { get; }

	/// <summary>
	/// source path on filesystem
	/// </summary>
	string AbsolutePath1 { get; }

	/// <summary>
	/// destination path on filesystem
	/// </summary>
	string AbsolutePath2 { get; }

	/// <summary>
	/// StoreInformation of the job (output flavor or preview flavor...)
	/// </summary>
	StoreInformation StoreInformation { get; }
}
