/*
 * Sends every backend request as a JSON POST to web-api/zp-backend.php below the server code
 * folder of a chosen base URL. Each public method builds a dictionary of fields for one action and
 * passes it, with a deserializer, to callApiJsonPost. That method adds the machine, user, license
 * and token fields, lets the executor from the caller information run the HTTP exchange, checks
 * the success flag and turns the JSON into the result model. Uploads and downloads move files as a
 * single Base64-encoded ZIP archive inside the JSON body. The only state is the caller
 * information; settings and the base URL are looked up again on every call, and every failure
 * inside callApiJsonPost leaves it as a ServerBackendException.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.IO.Compression;
using System.Net;
using MoreLinq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Common.IO;
using NorvoFen.AppVersion;
using NorvoFen.LicensingV12;
using NorvoFen.LicensingV125;
using NorvoFen.RuntimeBase.Http;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBase.Sys.Json;
using NorvoFen.RuntimeBusinessLogic.Common;
using NorvoFen.RuntimeBusinessLogic.ServerBackend.Controllers;
using NorvoFen.RuntimeBusinessLogic.ServerBackend.RemoteWebApiModels;
using ZetaLongPaths;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.ServerBackend.RemoteWebApi
{
    /// <summary>
    /// The caller posts JSON actions to the backend's web API and wraps every failure in a
    /// ServerBackendException.
    /// </summary>
    public sealed class ServerBackendWebApiCaller
    {
        #region field and property region

        /// <summary>
        /// Set by the constructor. Every request reads the project, folder environment, fetch
        /// source, address and executor from it at call time, so later changes to its properties
        /// affect the next call.
        /// </summary>
        private ServerBackendWebApiCallerInformation _information;

        #endregion

        #region public method region

        /// <summary>
        /// When the server returns no Url, the links are built locally from the auth token, below
        /// the configured code folder of the chosen base URL.
        /// </summary>
        public ServerBackendRemoteWebApiAuthenticationResultModel Authenticate()
        {
            // Only the action and the app version are given here; callApiJsonPost adds the
            // identification fields and writes the same app version again.
            var model = this.callApiJsonPost(
                new Dictionary<string, object> { { "action", "authenticate-for-backend" }, { "appVersion", AppVersionInfo.Version.ToString() } },
                (j) => j.ToObject<ServerBackendRemoteWebApiAuthenticationResultModel>());

            // With the default throw flag, the deserializer runs only after a successful response,
            // so model is normally non-null here. A Url sent by the server is kept as it is, and
            // only a blank one leads to local building.
            if (model != null && string.IsNullOrEmpty(model.Url))
            {
                // The folder environment comes from the project's context when a project with a
                // context is set, and otherwise from the caller information. callApiJsonPost makes
                // the same lookup.
                var globalFolderEnvironment =
                    this._information.Project?.Context?.GlobalFolderEnvironment ??
                    _information.GlobalFolderEnvironment;
                var settingsController = new ServerBackendSettingsController(
                    this._information.Project, globalFolderEnvironment);
                var settings = settingsController.GetSettings();
                // The token is URL-encoded so that characters such as '+' or '&' do not break the
                // query string.
                model.Url = this.decideBaseUrl().CombineVirtual(settings.ServerCodeFolder,
                    $"zps-backend/index.php?authToken={PathHelper.UrlEncode(model.AuthToken)}");
                // This link uses the same base URL, code folder and encoded token as Url and
                // differs only in the script name. Within this branch it replaces any value the
                // server sent.
                model.DownloadCredentialsUrl = this.decideBaseUrl().CombineVirtual(settings.ServerCodeFolder,
                    $"zps-backend/server-project-download-info.php?authToken={PathHelper.UrlEncode(model.AuthToken)}");
            }

            // Returned unchanged when the server supplied a Url, otherwise with both links filled
            // in.
            return model;
        }

        /// <summary>
        /// Each input property is sent under its own key, and Values is nested into the JSON body
        /// by the serializer.
        /// </summary>
        public ServerBackendRemoteWebApiPingResultModel Ping(ServerBackendRemoteWebApiPingInputModel input)
        {
            return this.callApiJsonPost(
                new Dictionary<string, object>
                {
                    { "action", "ping" }, { "pingAction", input.Action }, { "threadId", input.ThreadId },
                    { "databaseVersion", input.DatabaseVersion }, { "projectToken", input.ProjectToken },
                    { "remarks", input.Remarks }, { "values", input.Values }
                },
                (j) => j.ToObject<ServerBackendRemoteWebApiPingResultModel>());
        }

        /// <summary>
        /// Sends the same keys as NotifyRaw and differs only in the action name and the model the
        /// response becomes.
        /// </summary>
        public ServerBackendRemoteWebNotifyResultModel Notify(ServerBackendRemoteWebNotifyInputModel input)
        {
            return this.callApiJsonPost(
                new Dictionary<string, object>
                {
                    { "action", "notify" }, { "notifyAction", input.NotifyAction },
                    { "projectToken", input.ProjectToken }, { "values", input.Values }
                },
                (j) => j.ToObject<ServerBackendRemoteWebNotifyResultModel>());
        }

        /// <summary>
        /// Same request shape as Notify, under the "notify-raw" action.
        /// </summary>
        public ServerBackendRemoteWebNotifyRawResultModel NotifyRaw(ServerBackendRemoteWebNotifyRawInputModel input)
        {
            return this.callApiJsonPost(
                new Dictionary<string, object>
                {
                    { "action", "notify-raw" }, { "notifyAction", input.NotifyAction },
                    { "projectToken", input.ProjectToken }, { "values", input.Values }
                },
                (j) => j.ToObject<ServerBackendRemoteWebNotifyRawResultModel>());
        }

        /// <summary>
        /// The client and instance tokens from the input are put into the dictionary here.
        /// callApiJsonPost later writes clientToken and instanceToken from
        /// ServerBackendSettingsController into the same dictionary, so the sent values are those.
        /// </summary>
        public ServerBackendRemoteWebApiIsSameProjectTokenResultModel IsSameClient(ServerBackendRemoteWebApiIsSameClientInputModel input)
        {
            return this.callApiJsonPost(
                new Dictionary<string, object>
                {
                    { "action", "is-same-client" }, { "projectToken", input.ProjectToken },
                    { "clientToken", input.ClientToken }, { "instanceToken", input.InstanceToken }
                },
                (j) => j.ToObject<ServerBackendRemoteWebApiIsSameProjectTokenResultModel>());
        }

        /// <summary>
        /// Twelve keys, the action included, are sent before the identification fields are added.
        /// </summary>
        public ServerBackendRemoteWebApiStartUploadProjectResultModel StartUploadProject(ServerBackendRemoteWebApiStartUploadProjectInputModel input)
        {
            return this.callApiJsonPost(
                new Dictionary<string, object>
                {
                    { "action", "start-upload-project" }, { "fullUpload", input.FullUpload },
                    { "projectToken", input.ProjectToken }, { "databaseVersion", input.DatabaseVersion },
                    { "revision", input.Revision }, { "remarks", input.Remarks },
                    { "buildListOnServer", input.BuildListOnServer }, { "markAsCheckedIn", input.MarkAsCheckedIn },
                    { "projectName", input.ProjectName }, { "force", input.Force },
                    { "forceMessage", input.ForceMessage }, { "primaryEMail", input.PrimaryEMail }
                },
                (j) => j.ToObject<ServerBackendRemoteWebApiStartUploadProjectResultModel>());
        }

        /// <summary>
        /// The response content is ignored and an empty model is returned. A response without a
        /// true success flag still throws, because the throw flag keeps its default.
        /// </summary>
        public ServerBackendRemoteWebApiDoUploadDeleteProjectFilesResultModel DoUploadDeleteProjectFiles(ServerBackendRemoteWebApiDoUploadDeleteProjectFilesInputModel input)
        {
            return this.callApiJsonPost(
                new Dictionary<string, object>
                {
                    { "action", "do-upload-delete-project-files" }, { "projectToken", input.ProjectToken },
                    { "relativePaths", input.RelativePaths }
                },
                (j) => new ServerBackendRemoteWebApiDoUploadDeleteProjectFilesResultModel());
        }

        /// <summary>
        /// The files travel as one ZIP archive (paths relative to the base folder), Base64-encoded in
        /// the JSON body; the result holds the archive's size.
        /// </summary>
        public ServerBackendRemoteWebApiDoUploadProjectFilesResultModel DoUploadProjectFiles(ServerBackendRemoteWebApiDoUploadProjectFilesInputModel input)
        {
            // The whole archive is built in memory, so memory use grows with the total size of the
            // files to upload.
            byte[] zip;
            using (var memory = new MemoryStream())
            {
                // leaveOpen is true so that the memory stream can still be read after the archive
                // is disposed. Disposing the archive writes its central directory, which the
                // finished bytes need.
                using (var archive = new ZipArchive(memory, ZipArchiveMode.Create, true))
                {
                    foreach (var file in input.FilesToUpload)
                    {
                        // Entry names are relative to BaseFolderPath and use forward slashes, the
                        // separator ZIP entry names use. For example, base C:\p and file
                        // C:\p\img\a.png give "img/a.png".
                        var relativePath = ZlpPathHelper.GetRelativePath(input.BaseFolderPath.FullName, file.FullName).Replace('\\', '/');
                        var entry = archive.CreateEntry(relativePath, CompressionLevel.Optimal);
                        // The file's modification date travels with its entry.
                        entry.LastWriteTime = file.LastWriteTime;
                        using (var entryStream = entry.Open())
                        {
                            // Each file is read whole into memory before it is written to the
                            // entry.
                            var bytes = file.ReadAllBytes();
                            entryStream.Write(bytes, 0, bytes.Length);
                        }
                    }
                }

                // Read only after the inner using has ended, because the archive is complete only
                // once it has been disposed.
                zip = memory.ToArray();
            }

            // The response body is not used; this call matters for its success check and its
            // errors.
            this.callApiJsonPost(
                new Dictionary<string, object>
                {
                    { "action", "do-upload-project-files" }, { "projectToken", input.ProjectToken },
                    { "zipData", Convert.ToBase64String(zip) }
                },
                (j) => new ServerBackendRemoteWebApiDoUploadProjectFilesResultModel());

            // CompressedSize is the archive's byte count before Base64 encoding. A 3,000-byte
            // archive, for example, becomes 4,000 Base64 characters in the request.
            return new ServerBackendRemoteWebApiDoUploadProjectFilesResultModel { CompressedSize = zip.Length };
        }

        /// <summary>
        /// Sends the project name, database version and check-in flag along with the token.
        /// </summary>
        public ServerBackendRemoteWebApiFinishUploadProjectResultModel FinishUploadProject(ServerBackendRemoteWebApiFinishUploadProjectInputModel input)
        {
            return this.callApiJsonPost(
                new Dictionary<string, object>
                {
                    { "action", "finish-upload-project" }, { "projectToken", input.ProjectToken },
                    { "projectName", input.ProjectName }, { "databaseVersion", input.DatabaseVersion },
                    { "markAsCheckedIn", input.MarkAsCheckedIn }
                },
                (j) => j.ToObject<ServerBackendRemoteWebApiFinishUploadProjectResultModel>());
        }

        /// <summary>
        /// Force and its message are passed through unchanged with the token.
        /// </summary>
        public ServerBackendRemoteWebApiGetCurrentServerStoredRevisionResultModel GetCurrentServerStoredRevision(ServerBackendRemoteWebApiGetCurrentServerStoredRevisionInputModel input)
        {
            return this.callApiJsonPost(
                new Dictionary<string, object>
                {
                    { "action", "get-current-server-stored-revision" }, { "projectToken", input.ProjectToken },
                    { "force", input.Force }, { "forceMessage", input.ForceMessage }
                },
                (j) => j.ToObject<ServerBackendRemoteWebApiGetCurrentServerStoredRevisionResultModel>());
        }

        /// <summary>
        /// The server compares the local file list with its own and names what was modified and removed.
        /// </summary>
        public ServerBackendRemoteWebApiStartDownloadProjectResultModel StartDownloadProject(ServerBackendRemoteWebApiStartDownloadProjectInputModel input)
        {
            return this.callApiJsonPost(
                new Dictionary<string, object>
                {
                    { "action", "start-download-project" }, { "projectToken", input.ProjectToken },
                    { "fileList", input.FileList }, { "revision", input.Revision },
                    { "force", input.Force }, { "forceMessage", input.ForceMessage }
                },
                (j) => j.ToObject<ServerBackendRemoteWebApiStartDownloadProjectResultModel>());
        }

        /// <summary>
        /// The server answers with one ZIP archive of the asked files (Base64 in "zipData"); it is
        /// unpacked below the destination folder, keeping each file's date.
        /// </summary>
        public ServerBackendRemoteWebApiDoDownloadProjectFilesResultModel DoDownloadProjectFiles(ServerBackendRemoteWebApiDoDownloadProjectFilesInputModel input)
        {
            // The string is wrapped in JObjectHolder because the result type must have a
            // parameterless constructor, which string lacks. On a failed response the call throws
            // before this runs.
            var zipData = this.callApiJsonPost(
                new Dictionary<string, object>
                {
                    { "action", "do-download-project-files" }, { "projectToken", input.ProjectToken },
                    { "relativePaths", input.RelativePaths }, { "isCompressed", input.IsCompressed }
                },
                (j) => new JObjectHolder { Value = j?.GetString("zipData") }).Value;

            // A missing zipData is decoded as an empty string. Errors raised while reading or
            // unpacking the archive are not wrapped in ServerBackendException, since they occur
            // outside callApiJsonPost.
            using (var archive = new ZipArchive(new MemoryStream(Convert.FromBase64String(zipData ?? string.Empty)), ZipArchiveMode.Read))
            {
                foreach (var entry in archive.Entries)
                {
                    // Each entry's full name, including its subfolders, is joined to the
                    // destination folder, and the target folder is created when it is absent.
                    var filePath = input.DestinationBaseFolderPath.CombineFile(entry.FullName);
                    filePath.Directory.CheckCreate();
                    using (var entryStream = entry.Open())
                    using (var memory = new MemoryStream())
                    {
                        // The entry is copied into memory first and then written in one call.
                        entryStream.CopyTo(memory);
                        filePath.WriteAllBytes(memory.ToArray());
                    }

                    // The date is set after the content is written, so the write does not change
                    // it again. DateTimeOffset.DateTime takes the stored clock time without its
                    // offset.
                    filePath.LastWriteTime = entry.LastWriteTime.DateTime;
                }
            }

            // An empty model is returned; the files written to disk are the outcome.
            return new ServerBackendRemoteWebApiDoDownloadProjectFilesResultModel();
        }

        /// <summary>
        /// Only the project token is sent.
        /// </summary>
        public ServerBackendRemoteWebApiFinishDownloadProjectResultModel FinishDownloadProject(ServerBackendRemoteWebApiFinishDownloadProjectInputModel input)
        {
            return this.callApiJsonPost(
                new Dictionary<string, object> { { "action", "finish-download-project" }, { "projectToken", input.ProjectToken } },
                (j) => j.ToObject<ServerBackendRemoteWebApiFinishDownloadProjectResultModel>());
        }

        /// <summary>
        /// Unlike the other calls, this one takes the throw flag from the input. When the flag is
        /// false, a failed or blank response still returns a model, and a null parsed object yields
        /// a new empty model instead of an exception.
        /// </summary>
        public ServerBackendRemoteWebApiPreVerifyDownloadCredentialsResultModel PreVerifyDownloadCredentials(ServerBackendRemoteWebApiPreVerifyDownloadCredentialsInputModel input)
        {
            return this.callApiJsonPost(
                new Dictionary<string, object>
                {
                    { "action", "pre-verify-download-credentials" }, { "password", input.Password },
                    { "downloadToken", input.DownloadToken }
                },
                (j) => j?.ToObject<ServerBackendRemoteWebApiPreVerifyDownloadCredentialsResultModel>() ?? new ServerBackendRemoteWebApiPreVerifyDownloadCredentialsResultModel(),
                throwUponNotSuccess: input.ThrowUponNotSuccess);
        }

        /// <summary>
        /// Uses the default throw flag, so a failed verification arrives as a
        /// ServerBackendException rather than as a model.
        /// </summary>
        public ServerBackendRemoteWebApiVerifyDownloadCredentialsResultModel VerifyDownloadCredentials(ServerBackendRemoteWebApiVerifyDownloadCredentialsInputModel input)
        {
            return this.callApiJsonPost(
                new Dictionary<string, object>
                {
                    { "action", "verify-download-credentials" }, { "password", input.Password },
                    { "downloadToken", input.DownloadToken }, { "force", input.Force },
                    { "forceMessage", input.ForceMessage }
                },
                (j) => j.ToObject<ServerBackendRemoteWebApiVerifyDownloadCredentialsResultModel>());
        }

        #endregion

        #region constructor and destructor region

        /// <summary>
        /// Only stores the information; nothing in it is read until the first call.
        /// </summary>
        public ServerBackendWebApiCaller(ServerBackendWebApiCallerInformation information)
        {
            _information = information;
        }

        #endregion

        #region private method region

        /// <summary>
        /// The delegate receives the parsed object, which is null when the response body was empty
        /// or invalid and the call did not throw.
        /// </summary>
        private delegate T Deserialize<out T>(JObject j) where T : new();

        /// <summary>
        /// Carries a single string through the generic call, whose type parameter needs new().
        /// </summary>
        private sealed class JObjectHolder
        {
            public string Value { get; set; }
        }

        /// <summary>
        /// input must contain an "action" entry because the URL is built from it. A missing key
        /// makes the indexer throw, and that error is wrapped like any other. If needDeserialize is
        /// null, the default of T is returned.
        /// </summary>
        private T callApiJsonPost<T>(
            IDictionary<string, object> input, Deserialize<T> needDeserialize,
            IDictionary<string, string> urlParameters = null, bool throwUponNotSuccess = true)
            where T : new()
        {
            try
            {
                // Settings are read anew for every request, so changed settings apply to the next
                // call.
                var globalFolderEnvironment =
                    this._information.Project?.Context?.GlobalFolderEnvironment ??
                    _information.GlobalFolderEnvironment;
                var settingsController = new ServerBackendSettingsController(
                    this._information.Project, globalFolderEnvironment);
                var settings = settingsController.GetSettings();

                // The action is written into the query string without encoding, and it is also
                // sent in the JSON body.
                string url = this.decideBaseUrl().CombineVirtual(settings.ServerCodeFolder,
                    $"web-api/zp-backend.php?action={input["action"]}");
                // The identification fields go into the URL only when a parameter dictionary is
                // given. They are always added to the JSON body.
                if (urlParameters != null)
                {
                    urlParameters["pcid"] = LicenseManager.Instance.CurrentHardwareID;
                    urlParameters["computerName"] = Environment.MachineName;
                    urlParameters["processId"] = Environment.ProcessId.ToString();
                    urlParameters["userName"] = Environment.UserDomainName + "\\" + Environment.UserName;
                    urlParameters["appVersion"] = AppVersionInfo.Version.ToString();
                    urlParameters["apiKey"] = settingsController.ServerApiKey;
                    urlParameters["version"] = settings.Version?.ToString();
                    urlParameters["clientToken"] = ServerBackendSettingsController.ClientToken;
                    urlParameters["instanceToken"] = ServerBackendSettingsController.InstanceToken;
                    var qs = new QueryString(url);
                    urlParameters.ForEach(up => qs.SetParameter(up.Key, up.Value));
                    url = qs.AllUrl;
                }

                // The caller's input dictionary is changed in place, so fields with the same keys
                // are overwritten.
                input["pcid"] = LicenseManager.Instance.CurrentHardwareID;
                input["computerName"] = Environment.MachineName;
                input["processId"] = Environment.ProcessId.ToString();
                input["userName"] = Environment.UserDomainName + "\\" + Environment.UserName;
                input["appVersion"] = AppVersionInfo.Version.ToString();
                input["apiKey"] = settingsController.ServerApiKey;
                input["version"] = settings.Version?.ToString();
                input["clientToken"] = ServerBackendSettingsController.ClientToken;
                input["instanceToken"] = ServerBackendSettingsController.InstanceToken;
                // The body is serialized only after all fields are set, so it holds the action's
                // own fields plus the nine identification fields.
                var json = JsonConvert.SerializeObject(input);
                // result is assigned inside the delegate. If the executor returns without running
                // it, default(T) is returned.
                T result = default(T);

                // The executor supplies the client and runs the delegate; exceptions that leave
                // the executor reach the catch below.
                this._information.ServerBackendWebApiCallingExecutor.DoCallServerBackendWebApi(
                    (client) =>
                    {
                        client.SetContentTypeJson();
                        // The JSON text is posted to url, and the raw response is kept both for
                        // parsing and for the error data.
                        string returnValue = client.UploadString(url, json);
                        JObject jo = null;
                        JsonException jsonException = null;

                        try
                        {
                            // A blank or whitespace-only response leaves jo null without recording
                            // a parse error.
                            if (!string.IsNullOrWhiteSpace(returnValue))
                            {
                                jo = JObject.Parse(returnValue);
                            }
                        }
                        catch (JsonException jx)
                        {
                            // Only JsonException is caught here. It is kept so that it can be
                            // reported if the call counts as failed.
                            jo = null;
                            jsonException = jx;
                        }

                        // A missing or unparsable response counts as failure, because the success
                        // flag then becomes false.
                        var success = ConvertHelper.ToBoolean(jo?.GetString("success"));
                        // message is read only to build the exception text.
                        var message = jo?.GetString("message");

                        if (!success && throwUponNotSuccess)
                        {
                            // A parse error is reported in preference to the server message. An
                            // empty message is used when both are absent.
                            var ex = jsonException != null
                                ? new ZpRuntimeBusinessLogicException(jsonException.Message, jsonException)
                                : new ZpRuntimeBusinessLogicException(message ?? string.Empty);

                            // The request, the response and the URL are attached to help with
                            // diagnosis. The body contains the API key.
                            ex.Data["inputJson"] = json;
                            ex.Data["resultJson"] = returnValue;
                            ex.Data["url"] = url;
                            ex.Data["jsonException"] = jsonException;

                            throw ex;
                        }

                        // When throwUponNotSuccess is false, a failed response is still
                        // deserialized, possibly from a null object.
                        result = needDeserialize != null ? needDeserialize(jo) : default(T);
                    });

                // Returns whatever the deserializer produced, which can be null.
                return result;
            }
            catch (Exception ex)
            {
                // Every exception is wrapped, including a backend exception thrown by the block
                // above. A WebException anywhere in the chain adds its response body.
                var newOne = new ServerBackendException(ex.Message, ex);
                // Copies inputJson, resultJson, url and jsonException onto the wrapper, so they
                // can be reached without unwrapping the inner exception.
                foreach (System.Collections.DictionaryEntry entry in ex.Data) newOne.Data[entry.Key] = entry.Value;
                var webEx = ex.TryGetException<WebException>();

                if (webEx != null)
                {
                    // The error response body is stored in the data so the server's answer stays
                    // with the exception.
                    newOne.Data["Response Content"] = webEx.Response.AsString(true);
                }

                // The original exception remains available as InnerException.
                throw newOne;
            }
        }

        /// <summary>
        /// The order of precedence is the app setting, then the explicit address, then the
        /// project's address. The last can be null.
        /// </summary>
        private string decideBaseUrl()
        {
            // Only LiveWebServer is handled. Any other fetch source throws
            // ArgumentOutOfRangeException, which callApiJsonPost wraps like other errors.
            switch (this._information.FetchFrom)
            {
                case ServerBackendWebApiCallerFetchSource.LiveWebServer:
                    // An empty app setting counts as unset.
                    var serverUrl = ConfigurationManager.AppSettings["serverBackend.serverUrl"];

                    if (!string.IsNullOrEmpty(serverUrl))
                    {
                        return serverUrl;
                    }

                    // The address set on the caller information is used only when the app setting
                    // is absent or empty.
                    if (!string.IsNullOrEmpty(this._information.WwwAddressWithProtocol))
                    {
                        return this._information.WwwAddressWithProtocol;
                    }

                    return this._information.Project?.SettingsGeneral?.WwwAddressWithProtocol;

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        #endregion
    }
}
