/*
 * Answer to an upload start: the file list, the project token, the server revision as text, a
 * state with its formatted form, user info, a date and extra key-value pairs.
 */
using System;
using NorvoFen.RuntimeBusinessLogic.ServerBackend.Models;

namespace NorvoFen.RuntimeBusinessLogic.ServerBackend.RemoteWebApiModels
{
    public sealed class ServerBackendRemoteWebApiStartUploadProjectResultModel
    {
        public ServerBackendFileItemModel[] FileList { get; set; }

        public string ProjectToken { get; set; }

        public string ServerRevision { get; set; }

        public string State { get; set; }
        public string StateFormatted { get; set; }

        public string UserInfo { get; set; }
        public DateTime Date { get; set; }
        public PingPair[] Values { get; set; }
    }
}
