/*
 * Supplies a log target and cancelable, and receives callbacks around each delete and copy, on
 * skipped unchanged copies, and a yes-no query before copying. Source byte counts accompany the
 * copy callbacks.
 */
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.Layouts.Scopes;
using Ralvenor.VoyagerLibrary.Common.IO;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.FileOperations;

public interface IRenderFileOperationManagerNotifySink
{
	ILogTarget LogTarget { get; }

	Cancelable Cancelable { get; }
		void OnProcessDelete(RenderFileOperationJobInfo job);
		void OnProcessedDelete(RenderFileOperationJobInfo job);
		void OnProcessCopy(RenderFileOperationJobInfo job, long sourceBytes);
		void OnProcessedCopy(RenderFileOperationJobInfo job);
		void OnSkippedUnchangedCopyFile(RenderFileOperationJobInfo job, long sourceBytes);
		bool QueryWantCopyFile(RenderFileOperationJobInfo job);
}
