/*
 * Decides whether the server-backend files must be copied into an output flavor's folder, and
 * records dirty flags that force such a copy. Flags live in the project's SettingsDynamic under
 * keys of the form "server-backend.{flavor}.{item}" and are flushed at once.
 * MustCopyServerBackendFiles checks its conditions in a fixed order: preview, kill switch, the
 * force flag, the stored dirty flag, and then a version comparison. The version comparison sets
 * the version from the server-backend settings against the version.json already in the destination
 * folder.
 */
namespace NorvoFen.RuntimeBusinessLogic.ServerBackend.Rendering
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Text;
    using global::MoreLinq;
    using global::ZetaShortPaths;
    using Newtonsoft.Json.Linq;
    using NorvoFen.RuntimeBase.Sys.Json;
    using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
    using NorvoFen.RuntimeBusinessLogic.ServerBackend.Controllers;
    using NorvoFen.RuntimeBusinessLogic.ServerBackend.RemoteWebApiModels;
    using NorvoFen.RuntimeBusinessLogic.Shop.Controllers.Primary;
    using NorvoFen.RuntimeBusinessLogic.Shop.Infrastructure;
    using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
    using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
    using Ralvenor.VoyagerLibrary.Common;
    using Ralvenor.VoyagerLibrary.Logging;

    public sealed class ServerBackendDirtyController
    {
        private WebProject project;
        /// <summary>
        /// When true, MustCopyServerBackendFiles answers true for every non-preview flavor, as long
        /// as the kill switch allows the server backend.
        /// </summary>
        private bool force;

        public ServerBackendDirtyController(WebProject project, bool force)
        {
            this.project = project;
            this.force = force;
        }

        /// <summary>
        /// The same check as MustCopyServerBackendFiles: a dirty flag stored by SetDirty or a newer
        /// source version.
        /// </summary>
        public bool IsAnythingDirty(OutputFlavor outputFlavor)
        {
            if (!GlobalServerBackendKillSwitch.IsAllowedToUseServerBackend)
            {
                return false;
            }

            return this.MustCopyServerBackendFiles(outputFlavor);
        }

        public void SetDirty(OutputFlavor outputFlavor, bool dirty, ServerBackendDirtyItem what, string dirtyReason)
        {
            if (!GlobalServerBackendKillSwitch.IsAllowedToUseServerBackend)
            {
                return;
            }

            LogCentral.Current["WebDep"].Info("[WebDep] Setze Server-Backend im Output-Flavor „{0}“ für Dirty-Item „{2}“ auf „{1}“ wegen „{3}“.", outputFlavor, dirty, what, dirtyReason);

            // Writes one key for each flavor that AsArray yields, and flushes only once after all
            // keys are set.
            outputFlavor.AsArray().ForEach(of => this.project.SettingsDynamic[$"server-backend.{of}.{what}"] = dirty);
            this.project.SettingsDynamic.Flush();
        }

        private Version getServerBackendSourceVersion()
        {
            ServerBackendSettingsController sbsc = new ServerBackendSettingsController(this.project, this.project.Context.GlobalFolderEnvironment);
            ServerBackendSettings serverBackendSettings = sbsc.GetSettings();
            // A missing source version becomes 0.0, so the comparison in
            // MustCopyServerBackendFiles never meets a null.
            return serverBackendSettings.Version ?? new Version();
        }

        private Version getServerBackendDestinationVersion(OutputFlavor outputFlavor)
        {
            ServerBackendSettingsController sbsc = new ServerBackendSettingsController(this.project, this.project.Context.GlobalFolderEnvironment);
            ServerBackendSettings serverBackendSettings = sbsc.GetSettings();
            // The target file is the flavor's output or preview base folder, then the configured
            // ServerCodeFolder, then version.json.
            return readVersionRaw(this.project.SettingsOutput.GetOutputOrPreviewBaseFolder(new StoreInformation(outputFlavor)).CombineDirectory(serverBackendSettings.ServerCodeFolder).CombineFile("version.json"));
        }

        /// <summary>
        /// Reads "settings.version" from a JSON file, for example {"settings":{"version":"1.2"}}
        /// gives 1.2. A missing file, a missing "settings" object or an empty version string each
        /// give 0.0.
        /// </summary>
        private static Version readVersionRaw(FileInfo jsonFilePath)
        {
            if (jsonFilePath.Exists == false)
            {
                return new Version();
            }

            string json = jsonFilePath.ReadAllText(Encoding.UTF8);
            Version ret = new Version();
            // ret is only replaced inside the protected parse, so it stays 0.0 unless that lambda
            // assigns it.
            NorvoFen.RuntimeBase.Sys.Json.JsonReadProtector.Protect(jsonFilePath, json, () =>
            {
                JToken jToken = JObject.Parse(json)["settings"];
                string versionString = jToken?["version"].ValueLazy<string>();
                ret = string.IsNullOrEmpty(versionString) ? new Version() : new Version(versionString);
            });
            return ret;
        }

        public bool MustCopyServerBackendFiles(OutputFlavor outputFlavor)
        {
            // Preview is checked first, so force and dirty flags have no effect on it.
            if (outputFlavor == OutputFlavor.Preview)
            {
                return false;
            }

            // Checked before force, so the kill switch overrides a forced copy.
            if (!GlobalServerBackendKillSwitch.IsAllowedToUseServerBackend)
            {
                return false;
            }

            if (this.force)
            {
                return true;
            }

            // The dirty flag, set for example by a new API key, starts a copy as well; the copy job of
            // the server configuration file clears it.
            if (outputFlavor.AsArray().Any(of => ConvertHelper.ToBoolean(this.project.SettingsDynamic[$"server-backend.{of}.{ServerBackendDirtyItem.ServerBackend}"])))
            {
                return true;
            }

            // Otherwise copies only when the source is strictly newer; equal versions need no copy.
            return this.getServerBackendSourceVersion() > this.getServerBackendDestinationVersion(outputFlavor);
        }
    }
}
