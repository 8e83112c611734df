using NorvoFen.CommonInterfaces;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Rendering.FileOperations;

/// <summary>
/// Receives messages from the file operation manager
/// </summary>
public interface IRenderFileOperationManagerNotifySink
{
	/// <summary>
	/// The the log target
	/// </summary>
	ILogTargetSimple LogTarget { get; }

	/// <summary>
	/// This method is called when a file is being deleted.
	/// </summary>
	/// <param name="job">(RenderFileOperationJobInfo) The render file operation job info object for the file.</param>
	void OnProcessDelete(RenderFileOperationJobInfo job);

	/// <summary>
	/// This method is called when a file has been deleted.
	/// </summary>
	/// <param name="job">(RenderFileOperationJobInfo) The render file operation job info object for the file.</param>
	void OnProcessedDelete(RenderFileOperationJobInfo job);

	/// <summary>
	/// This method is called when a file is being copied.
	/// </summary>
	/// <param name="job">(RenderFileOperationJobInfo) The render file operation job info object for the file.</param>
	void OnProcessCopy(RenderFileOperationJobInfo job);

	/// <summary>
	/// This method is called when a file has been copied.
	/// </summary>
	/// <param name="job">(RenderFileOperationJobInfo) The render file operation job info object for the file.</param>
	void OnProcessedCopy(RenderFileOperationJobInfo job);

	/// <summary>
	/// This method is called when a file has not been copied because the source is the same age like the destination.
	/// </summary>
	/// <param name="job">(RenderFileOperationJobInfo) The render file operation job info object for the file.</param>
	void OnSkippedUnchangedCopyFile(RenderFileOperationJobInfo job);

	/// <summary>
	/// This method is called when a file must be copied, but the application wants to know whether the file should be copied.
	/// </summary>
	/// <param name="job">(RenderFileOperationJobInfo) The render file operation job info object for the file.</param>
	/// <returns>(bool) True if the file should be copied, false otherwise.</returns>
	bool QueryWantCopyFile(RenderFileOperationJobInfo job);
}
