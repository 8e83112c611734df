/*
 * Callback contract for a party that follows render file jobs: it is called before and after each
 * delete and copy, and when an unchanged copy is skipped. It answers a yes or no query for each
 * copy job and supplies the simple log target used for messages.
 */
using NorvoFen.RuntimeBusinessLogic.Code.Sys;
using NorvoFen.RuntimeBusinessLogic.Code.Sys.Logging;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Entities;
using NorvoFen.RuntimeBase.Code;

namespace NorvoFen.RuntimeBusinessLogic.Code.Rendering.FileOperations
{
    public interface IRenderFileOperationManagerNotifySink
    {
        void OnProcessDelete( RenderFileOperationJobInfo job );
        void OnProcessedDelete( RenderFileOperationJobInfo job );

        void OnProcessCopy( RenderFileOperationJobInfo job );
        void OnProcessedCopy( RenderFileOperationJobInfo job );
        void OnSkippedUnchangedCopyFile( RenderFileOperationJobInfo job );

        ILogTargetSimple LogTarget { get; }

        bool QueryWantCopyFile( RenderFileOperationJobInfo job );
    }
}
