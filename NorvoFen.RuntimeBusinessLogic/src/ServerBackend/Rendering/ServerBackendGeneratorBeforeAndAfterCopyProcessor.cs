/*
 * Post-processes copied server backend files once the render engine has copied them. Only the file
 * whose name matches the configured server configuration file name is handled. For that file, the
 * backend is marked dirty for the job's flavor, and if a copy actually happened, the API key
 * placeholder in the copied file is filled in. The synchronous and asynchronous after-copy methods
 * follow the same steps. The asynchronous one also honours a cancellation token.
 * ServerBackendRenderJobCreationController attaches this processor to matching jobs.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Rendering.Engine;
using NorvoFen.RuntimeBusinessLogic.Rendering.FileOperations;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.ServerBackend.Controllers;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.ServerBackend.Rendering
{
    public class ServerBackendGeneratorBeforeAndAfterCopyProcessor : IRenderFileBeforeAndAfterCopyProcessor
    {
        /// <summary>
        /// Does nothing before the copy and returns false.
        /// </summary>
        bool IRenderFileBeforeAndAfterCopyProcessor.ProcessBeforeCopy(
            IRenderingCentral central, FileInfo sourceFilePath, FileInfo destinationFilePath,
            RenderEngineParameterInfo parameterInfo,
            RenderFileOperationJobInfo job)
        {
            return false;
        }

        void IRenderFileBeforeAndAfterCopyProcessor.ProcessAfterCopy(
            IRenderingCentral central, FileInfo sourceFilePath, FileInfo destinationFilePath,
            RenderEngineParameterInfo parameterInfo,
            RenderFileOperationJobInfo job, bool copied)
        {
            var project = job.WebProject;
            // A new settings controller is built for every call so that it reads the settings and
            // the API key of the job's own project.
            var settingsController = new ServerBackendSettingsController(project,
                project.Context.GlobalFolderEnvironment);
            var serverBackendSettings = settingsController.GetSettings();
            string serverConfigurationFileName = serverBackendSettings.ServerConfigurationFileName;

            // The name is compared without regard to case, and every other file passes through
            // untouched.
            if (destinationFilePath.Name.EqualsNoCase(serverConfigurationFileName))
            {
                // The dirty mark is set even when copied is false. A job without store information
                // marks all flavors.
                new ServerBackendDirtyController(project, false).SetDirty(job.StoreInformation?.OutputFlavor ?? OutputFlavor.All,
                    false, ServerBackendDirtyItem.ServerBackend, "Server-Backend-Konfiguration wurde kopiert.");

                if (copied)
                {
                    // The content is read from the job's destination path, AbsolutePath2, not from
                    // destinationFilePath.
                    LogAndTraceHelper.LogInfo($"Passe Shop-PHP-Konfiguration „{job.AbsolutePath2}“ inhaltlich an.");

                    var file = new FileInfo(job.AbsolutePath2);
                    string code = file.ReadAllText();
                    var oldCode = code;
                    // Each "{ZpsApiKey}" occurrence in the copied configuration is replaced with
                    // the project's server API key.
                    code = code.Replace("{ZpsApiKey}", settingsController.ServerApiKey);

                    // The file is written back only if something was replaced, so a file without
                    // the placeholder keeps its timestamp and content.
                    if (oldCode != code)
                    {
                        file.WriteAllText(code);
                    }
                }
            }
        }

        async Task IRenderFileBeforeAndAfterCopyProcessor.ProcessAfterCopyAsync(
            IRenderingCentral central, FileInfo sourceFilePath, FileInfo destinationFilePath,
            RenderEngineParameterInfo parameterInfo,
            RenderFileOperationJobInfo job, bool copied,
            CancellationToken cancellationToken)
        {
            // Cancellation is checked before any settings are read or files are touched. The token
            // is then passed to the file read and write as well.
            cancellationToken.ThrowIfCancellationRequested();

            var project = job.WebProject;
            var settingsController = new ServerBackendSettingsController(project,
                project.Context.GlobalFolderEnvironment);
            var serverBackendSettings = settingsController.GetSettings();
            string serverConfigurationFileName = serverBackendSettings.ServerConfigurationFileName;

            if (destinationFilePath.Name.EqualsNoCase(serverConfigurationFileName))
            {
                new ServerBackendDirtyController(project, false).SetDirty(job.StoreInformation?.OutputFlavor ?? OutputFlavor.All,
                    false, ServerBackendDirtyItem.ServerBackend, "Server-Backend-Konfiguration wurde kopiert.");

                if (copied)
                {
                    LogAndTraceHelper.LogInfo($"Passe Shop-PHP-Konfiguration „{job.AbsolutePath2}“ inhaltlich an.");

                    var file = new FileInfo(job.AbsolutePath2);
                    // ConfigureAwait(false) lets the continuations run on any thread, since
                    // nothing here needs the caller's context.
                    string code = await File.ReadAllTextAsync(file.FullName, cancellationToken).ConfigureAwait(false);
                    var oldCode = code;
                    code = code.Replace("{ZpsApiKey}", settingsController.ServerApiKey);

                    if (oldCode != code)
                    {
                        await File.WriteAllTextAsync(file.FullName, code, cancellationToken).ConfigureAwait(false);
                    }
                }
            }
        }

    }

}
