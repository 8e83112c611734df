/*
 * Declares hooks around one rendered file copy: a check before copying and an after-copy step in
 * synchronous and cancellable asynchronous forms.
 */
using System.Threading;
using System.Threading.Tasks;
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;
using System.IO;
using NorvoFen.RuntimeBusinessLogic.Rendering.Engine;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.FileOperations;

public interface IRenderFileBeforeAndAfterCopyProcessor
{
    bool ProcessBeforeCopy(IRenderingCentral central, FileInfo sourceFilePath, FileInfo destinationFilePath,
        RenderEngineParameterInfo parameterInfo, RenderFileOperationJobInfo job);

    /// <summary>
    /// The copied flag tells the hook whether the copy actually took place.
    /// </summary>
    void ProcessAfterCopy(IRenderingCentral central, FileInfo sourceFilePath, FileInfo destinationFilePath,
        RenderEngineParameterInfo parameterInfo, RenderFileOperationJobInfo job, bool copied);

    /// <summary>
    /// Asynchronous twin of ProcessAfterCopy, taking the same arguments plus a cancellation token.
    /// </summary>
    Task ProcessAfterCopyAsync(IRenderingCentral central, FileInfo sourceFilePath, FileInfo destinationFilePath, RenderEngineParameterInfo parameterInfo,
        RenderFileOperationJobInfo job, bool copied, CancellationToken cancellationToken);
}
