using System;
using System.Configuration;
using NorvoFen.RuntimeBusinessLogic.ServerBackend.Controllers;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Common.IO;
using NorvoFen.RuntimeBusinessLogic.FolderStorages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.ServerBackend.RemoteWebApi
{
    public sealed class ServerBackendWebApiCallerInformation
    {
        #region property region

        public Cancelable Cancelable { get; set; }

        public WebProject Project { get; set; }

        public string WwwAddressWithProtocol { get; set; }

        public IServerBackendWebApiCallingExecutor ServerBackendWebApiCallingExecutor { get; set; }

        public IGlobalFolderEnvironment GlobalFolderEnvironment { get; set; }

        /// <summary>
        /// Receives the progress texts of an upload or download (immediately: show at once).
        /// </summary>
        public ProgressReporter ProgressReporter { get; set; }

        /// <summary>
        /// Closes the project's database files while they are uploaded, and opens them again.
        /// </summary>
        public IntelliDatabaseAutoCloseAndOpener DatabaseCloserAndOpener { get; set; }

        /// <summary>
        /// Makes the context of a project downloaded from the server.
        /// </summary>
        public Func<WebProjectContext> CreateWebProjectContext { get; set; }

        /// <summary>
        /// The default is read from the app settings. A missing or unknown value falls back to
        /// LiveWebServer.
        /// </summary>
        public ServerBackendWebApiCallerFetchSource FetchFrom { get; set; } =
            ConvertHelper.ToEnum<ServerBackendWebApiCallerFetchSource>(
                ConfigurationManager.AppSettings["ServerBackendWebApiCallerInformation.FetchFrom"],
                ServerBackendWebApiCallerFetchSource.LiveWebServer);

        #endregion

        #region constructor and destructor region

        public ServerBackendWebApiCallerInformation()
        {
        }

        #endregion
    }
}
