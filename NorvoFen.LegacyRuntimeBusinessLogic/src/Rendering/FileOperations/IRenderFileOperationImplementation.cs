using ZetaLongPaths;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Rendering.FileOperations;

/// <summary>
/// Implemented by the code that actually touches the filesystem, so copy and delete jobs can be
/// carried out without the caller knowing how files are written.
/// </summary>
public interface IRenderFileOperationImplementation
{
	/// <summary>
	/// Execute a file copy job
	/// </summary>
	/// <param name="filePath">source file path</param>
	/// <param name="destinationFilePath">destination file path</param>
	/// <param name="force">force the file copy</param>
	/// <returns>(bool) true if file copy was done, false if not</returns>
	bool DoCopyFile(ZlpFileInfo filePath, ZlpFileInfo destinationFilePath, bool force);

	/// <summary>
	/// Execute a file delete job
	/// </summary>
	/// <param name="sourceFilePath">the source file path</param>
	void DoDeleteFile(ZlpFileInfo sourceFilePath);
}
