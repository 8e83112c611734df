/*
 * Decides, during one render pass for a single output flavor, whether the server backend files
 * must be copied or deleted, and if so queues the file jobs. The decision runs through the kill
 * switch, then the dirty controller, and the jobs come from
 * ServerBackendRenderJobCreationController. Results go into the shared RenderEngineParameterInfo,
 * which is read later when copy jobs are processed.
 */
using Ralvenor.VoyagerLibrary.Common.IO;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Rendering.Engine;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Rendering.FileOperations;
using NorvoFen.RuntimeBusinessLogic.ServerBackend.Controllers;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.ServerBackend.Rendering
{
    public sealed class ServerBackendGenerator
    {
        private readonly IRenderingCentral _central;
        private readonly RenderEngineParameterInfo _parameterInfo;
        private readonly WebProject _project;
        private readonly StoreInformation _storeInformation;
        private readonly Cancelable _cancelable;

        public ServerBackendGenerator(IRenderingCentral central, OutputFlavor outputFlavor, RenderEngineParameterInfo parameterInfo)
        {
            // Only a single flavor is accepted, because the cloned store information and the dirty
            // checks each refer to one flavor.
            outputFlavor.AssertSingle();

            _project = central.RenderEngineContext.WebProject;
            _central = central;
            _parameterInfo = parameterInfo;
            _storeInformation = central.StoreInformation.CloneAsOutputFlavor(outputFlavor);
            // The cancelable is null when the render context has no GUI, and CheckThrowCancel is
            // then passed null.
            _cancelable = central.RenderEngineContext.Gui?.Cancelable;
        }

        public void CheckGenerate(bool wantDelete = false)
        {
            CancelHelper.CheckThrowCancel(_cancelable);

            // A delete request bypasses the kill switch and both dirty checks, so the backend
            // files can still be removed when using the backend is not allowed.
            if (!wantDelete && !GlobalServerBackendKillSwitch.IsAllowedToUseServerBackend)
            {
                return;
            }

            var dirtyController = new ServerBackendDirtyController(_project, _parameterInfo.IsRebuild);

            if (!(wantDelete || dirtyController.IsAnythingDirty(_storeInformation.OutputFlavor)))
            {
                return;
            }

            if (!wantDelete && !dirtyController.MustCopyServerBackendFiles(_storeInformation.OutputFlavor))
            {
                return;
            }

            var jobs = new ServerBackendRenderJobCreationController(_project).GenerateJobs(
                _cancelable, _storeInformation, wantDelete);

            // Jobs are appended to any jobs already queued, and the flag makes the engine run the
            // copy jobs.
            _parameterInfo.WantProcessCopyJobs = true;
            _parameterInfo.JobsToCopy.AddRange(jobs);
        }
    }
}
