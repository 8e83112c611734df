/*
 * Base for objects that apply a recorded modification to a server file, using the render GUI, the
 * server settings, an open publishing engine and the record that created the processor.
 */
using NorvoFen.LegacyRuntimeBusinessLogic.Publishing.ModifyingInformation;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PublishingSettings;
using SyvaZa.Runtime.Protocols.Base;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Publishing.ModifyingProcessor
{
    internal abstract class ServerFileModifyProcessorBase
    {
        public abstract void ModifyFile(IRenderGui gui, WebPublishingServer publishingServer,
                                        BasePublishingEngine publishingEngine, ModifyServerFileInformationBase modifyInfo);
    }
}
