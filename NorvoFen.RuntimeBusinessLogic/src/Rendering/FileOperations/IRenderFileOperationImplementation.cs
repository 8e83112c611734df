/*
 * Declares the low-level file work behind rendering: copying a file, deleting a file and deleting
 * a folder, each in a blocking and a cancellable asynchronous form.
 */
using System.Threading;
using System.Threading.Tasks;
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;
using System.IO;
using NorvoFen.RuntimeBusinessLogic.Layouts.Scopes;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.FileOperations;

public interface IRenderFileOperationImplementation
{
	/// <summary>
	/// Copy takes a force flag, the job, whether byte-size comparison is allowed, and a
	/// before-and-after processor; it returns a boolean to the caller.
	/// </summary>
	bool DoCopyFile(FileInfo sourceFilePath, FileInfo destinationFilePath, bool force, RenderFileOperationJobInfo job, bool allowFileByteSizeComparison,
		IRenderFileBeforeAndAfterCopyProcessor beforeAndAfterCopyProcessor);

	Task<bool> DoCopyFileAsync(FileInfo sourceFilePath, FileInfo destinationFilePath, bool force, RenderFileOperationJobInfo job, bool allowFileByteSizeComparison,
		IRenderFileBeforeAndAfterCopyProcessor beforeAndAfterCopyProcessor, CancellationToken cancellationToken);

	void DoDeleteFile(FileInfo sourceFilePath);
	Task DoDeleteFileAsync(FileInfo sourceFilePath, CancellationToken cancellationToken);
	void DoDeleteFolder(DirectoryInfo sourceFolderPath);
	Task DoDeleteFolderAsync(DirectoryInfo sourceFolderPath, CancellationToken cancellationToken);
}
