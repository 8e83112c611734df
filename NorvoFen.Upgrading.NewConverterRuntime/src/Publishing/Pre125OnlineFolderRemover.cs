/*
 * Cleans up folders that releases before 12.5 left on a project's publishing server.
 * MarkNeedRemove stores a flag in the project's dynamic settings, and CheckNeedRemove calls Remove
 * only while that flag is set. Remove opens a publishing engine with a stub environment that sends
 * log and progress text to LogCentral. It then relocates two PHP data folders to their new paths
 * and deletes the old folders. Each relocation downloads to a temporary folder, rewrites the old
 * path text inside the files and uploads the result.
 */
using System;
using System.Text;
using ZetaLongPaths;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.Publishing;
using NorvoFen.RuntimeBusinessLogic.Rendering.Supplemental;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Webbing.PublishingSettings;
using NorvoFen.RuntimeBase.Logging;
using NorvoFen.RuntimeBase.Sys;
using SyvaZa.Runtime.Main;
using SyvaZa.Runtime.Protocols.Base;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Common.IO;
using Ralvenor.VoyagerLibrary.Logging;

namespace NorvoFen.Upgrading.NewConverterRuntime.Publishing
{
    public static class Pre125OnlineFolderRemover
    {
        public static void MarkNeedRemove(WebProject project)
        {
            // Flushing right after setting the flag keeps the stored settings in step with what
            // NeedRemove later reads.
            project.SettingsDynamic["needRemovePre125FoldersDuringPublishing"] = true;
            project.SettingsDynamic.Flush();
        }

        public static bool NeedRemove(WebProject project)
        {
            return ConvertHelper.ToBoolean(project.SettingsDynamic["needRemovePre125FoldersDuringPublishing"]);
        }

        /// <summary>
        /// Does nothing unless MarkNeedRemove has set the flag and Remove has not yet cleared it.
        /// </summary>
        public static void CheckNeedRemove(WebProject project)
        {
            if (NeedRemove(project))
                Remove(project);
        }

        public static void Remove(WebProject project)
        {
            // Without a publishing server the method returns before touching the flag, so a later
            // call can still run the removal.
            var publishingServer = project.SettingsPublishing.PublishingServer;
            if (publishingServer == null)
                return;

            // The flag is cleared and flushed before any server work. If a move or engine call
            // below throws, the cleanup is therefore not attempted again.
            project.SettingsDynamic.DeleteValue("needRemovePre125FoldersDuringPublishing");
            project.SettingsDynamic.Flush();

            // One stub instance fills all three environment roles the engine manager takes.
            var publishEnvironment = new DummyPublishEnvironment();
            using (var publishingEngineManager = new PublishEngineManager(project, publishEnvironment,
                publishEnvironment, null))
            {
                var publisher = publishingEngineManager.GetPublishingEngineAsync().GetAwaiter().GetResult();
                var configuration = publisher.Configuration;
                var supportsServerDownload = configuration.SupportsDownloadingFromServer;
                // The moves run before the deletes because both source folders lie under
                // media/Scripting, which is removed afterwards.
                moveFolder(publisher, publishingServer, @"media/Scripting/ServerSideScripting/PHP/GUESTBOOK_DATA",
                    @"assets/php/GUESTBOOK_DATA");
                moveFolder(publisher, publishingServer, @"media/Scripting/ServerSideScripting/PHP/CMS_DATA",
                    @"assets/php/CMS_DATA");
                // _media is always removed. media/Scripting is removed only when the moves above
                // could actually run, so the PHP data is not deleted on servers it cannot be
                // downloaded from.
                deleteFolder(publisher, publishingServer, "_media");
                if (supportsServerDownload)
                    deleteFolder(publisher, publishingServer, "media/Scripting");
            }
        }

        /// <summary>
        /// Downloads a remote folder into a temporary folder and replaces the old folder path with
        /// the new one in the downloaded files. It then uploads them under the new path, and does
        /// nothing when the engine cannot download.
        /// </summary>
        private static void moveFolder(BasePublishingEngine engine, WebPublishingServer publishingServer,
            string sourceFolderName, string destinationFolderName)
        {
            if (!engine.Configuration.SupportsDownloadingFromServer)
                return;

            // The GUID gives each call its own temporary folder, and the finally block deletes it
            // even when the download or upload throws.
            var tempFolder =
                new ZlpDirectoryInfo(ZlpPathHelper.GetTempDirectoryPath())
                    .CombineDirectory("ZP-Temp-" + Guid.NewGuid())
                    .CheckCreate();
            try
            {
                var serverFolder = publishingServer.ServerFolder ?? string.Empty;

                var downloadFolderInformation = new DownloadFolderInformation();
                downloadFolderInformation.Folders.Add(new SingleDownloadFolderInformation
                                                      {
                                                          LocalFolderPath = ZlpPathHelper.Combine(tempFolder.FullName, string.Empty),
                                                          RemoteFolderPath =
                                                              ZlpPathHelper.CombineVirtual(serverFolder, sourceFolderName)
                                                      });
                engine.DownloadFolder(downloadFolderInformation);
                
                // File content that names the old folder path is rewritten to the new one before
                // upload. For example, media/Scripting/ServerSideScripting/PHP/CMS_DATA becomes
                // assets/php/CMS_DATA.
                doReplacements(tempFolder, sourceFolderName, destinationFolderName);

                // With OverwriteExisting off, files already present at the destination are not
                // replaced by the uploaded copies.
                var sendFolderInformation = new SendFolderInformation { OverwriteExisting = false };
                sendFolderInformation.Folders.Add(new SingleSendFolderInformation
                                                  {
                                                      LocalFolderPath = ZlpPathHelper.Combine(tempFolder.FullName, string.Empty),
                                                      RemoteFolderPath =
                                                          ZlpPathHelper.CombineVirtual(serverFolder,
                                                              destinationFolderName)
                                                  });
                engine.SendFolder(sendFolderInformation);
            }
            finally
            {
                tempFolder.SafeDelete();
            }
        }

        /// <summary>
        /// Walks the folder tree recursively and rewrites a file only when the replacement actually
        /// changed its content.
        /// </summary>
        private static void doReplacements(ZlpDirectoryInfo folder, string oldText, string newText)
        {
            var encoding = Encoding.UTF8;
            foreach (var file in folder.GetFiles())
            {
                if (file.FullName.ContainsNoCase(@"\assets\"))
                    continue;
                LogCentral.Current.LogInfo("Beginne mit Lesen aus Datei '" + file.FullName + "'.");
                // The encoding detected in the file is the one it is written back with.
                var oldContent = UnicodeString.ReadTextFile(file, out encoding);
                // string.Replace is ordinal and case-sensitive, so the old path written with
                // different casing stays unchanged.
                var newContent = oldContent.Replace(oldText, newText);
                if (oldContent != newContent)
                    UnicodeString.WriteTextFile(file, newContent, encoding, false, UnicodeString.HtmlCharSetChange.Leave);
            }
            foreach (var subFolder in folder.GetDirectories())
                doReplacements(subFolder, oldText, newText);
        }

        /// <summary>
        /// Any exception from the engine is logged at info level and swallowed, so the remaining
        /// cleanup steps still run.
        /// </summary>
        private static void deleteFolder(BasePublishingEngine engine, WebPublishingServer publishingServer,
            string folderName)
        {
            var removeFolderInformation = new RemoveFolderInformation();
            removeFolderInformation.RemoteFolderPaths.Add(ZlpPathHelper.CombineVirtual(publishingServer.ServerFolder,
                folderName));
            try
            {
                engine.RemoveFolder(removeFolderInformation);
            }
            catch (Exception exc)
            {
                LogCentral.Current.Info(exc, "Ignoriere Fehler beim Löschen von Pre-12.5-Server-Ordnern.");
            }
        }
        /// <summary>
        /// Stub environment for a publish without a user interface. All log and progress text goes
        /// to LogCentral, and the LogLevel overloads ignore the level. Event, counter and
        /// cancellation members do nothing or return null.
        /// </summary>
        private class DummyPublishEnvironment : IRenderGui, IProgressLogTarget, ILogTarget, IPublishEvents
        {
            public void OnPublishing(PublishingEventArgs args)
            {
            }

            public void OnPublished(PublishedEventArgs args)
            {
            }

            public void Log(string text)
            {
                LogCentral.Current.LogInfo(text);
            }

            public void LogError(string text)
            {
                LogCentral.Current.LogError(text);
            }

            public void LogWarning(string text)
            {
                LogCentral.Current.LogWarn(text);
            }

            public void Log(LogLevel level, string text)
            {
                LogCentral.Current.LogInfo(text);
            }

            public void LogError(LogLevel level, string text)
            {
                LogCentral.Current.LogError(text);
            }

            public void LogWarning(LogLevel level, string text)
            {
                LogCentral.Current.LogWarn(text);
            }

            public void WriteLogToFile()
            {
            }

            public string GetPrevLogMessage(LogLevel level = LogLevel.Default)
            {
                return null;
            }

            public void NotifyUploaded(long fileSize, TimeSpan duration)
            {
            }

            public bool AutoBreak
            {
                set { }
            }

            public void CheckAsyncStopProcessing()
            {
            }

            public void SetProgressText(string text)
            {
                LogCentral.Current.LogInfo(text);
            }

            public void SetCompleteProgressText(string text)
            {
                LogCentral.Current.LogInfo(text);
            }

            public IProgressLogTargetUser User { get; set; }

            public int PageCount
            {
                set { }
            }

            public void IncPage()
            {
            }

            public Cancelable Cancelable
            {
                get { return null; }
            }
        }
    }
}
