/*
 * Abstract base for processors that apply one stored server file change, described by a
 * ModifyServerFileInformationBase, to the remote server through a given publishing engine.
 */
using System.Threading;
using System.Threading.Tasks;
using NorvoFen.RuntimeBusinessLogic.Publishing.ModifyingInformation;
using NorvoFen.RuntimeBusinessLogic.Webbing.PublishingSettings;
using SyvaZa.Runtime.Protocols.Base;

namespace NorvoFen.RuntimeBusinessLogic.Publishing.ModifyingProcessor;

abstract class ServerFileModifyProcessorBase
{
    public abstract Task ModifyFileAsync(WebPublishingServer publishingServer, BasePublishingEngine publishingEngine, ModifyServerFileInformationBase modifyInfo, CancellationToken cancellationToken = default);
}
