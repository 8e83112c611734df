/*
 * Uploads a URL rewrite configuration file so that its rules are merged into any copy already on
 * the server instead of replacing it. The remote path comes from the job's local path relative to
 * the project's output folder. If the server has no such file, the local file is sent unchanged.
 * Otherwise, the first time a given remote path is met, the server copy is uploaded beside itself
 * under a unique backup name, and a project flag prevents later backups. The server file is then
 * downloaded, merged by the merger for the server type, rewritten in its original encoding and
 * uploaded.
 */
using NorvoFen.LegacyRuntimeBase.Sys;
using NorvoFen.LegacyRuntimeBase.TemporaryFiles;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.UrlRewriting;
using NorvoFen.LegacyRuntimeBusinessLogic.Publishing.ModifyingInformation;
using ZetaLongPaths;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.UrlRewriting.Mergers;
using SyvaZa.Runtime.Main;
using ZetaLongPaths.Native;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Publishing.ModifyingProcessor
{
    internal sealed class ServerFileModifyProcessorUrlRewriteConfiguration : ServerFileModifyProcessorBase
    {
        public override void ModifyFile(LegacyRuntimeBusinessLogic.Rendering.IRenderGui gui, LegacyRuntimeBusinessLogic.Webbing.PublishingSettings.WebPublishingServer publishingServer, SyvaZa.Runtime.Protocols.Base.BasePublishingEngine publishingEngine, ModifyServerFileInformationBase modifyInfo)
        {
            var pjob = modifyInfo.PublishJobInfo;
            var project = pjob.WebProject;
            var rfolder = publishingServer.ServerFolder;

            // Example: output base "C:\Out", job file "C:\Out\site\.htaccess" and server folder
            // "/www" give relativeFolder "site" and filePath "site\.htaccess". Both are joined
            // under "/www" below, so the file keeps its place beneath the server folder.
            var relativeFolder = ZlpPathHelper.GetRelativePath(project.SettingsOutput.GetOutputBaseFolder().FullName, ZlpPathHelper.SplitPath(pjob.AbsolutePath).DriveOrShareAndDirectory);
            var filePath = ZlpPathHelper.GetRelativePath(project.SettingsOutput.GetOutputBaseFolder().FullName, pjob.AbsolutePath);

            rfolder = ZlpPathHelper.CombineVirtual(rfolder, relativeFolder);
            var rpath = ZlpPathHelper.CombineVirtual(publishingServer.ServerFolder, filePath);

            if (publishingEngine.FileExists(new FileExistsInformation() { RemoteFilePath = rpath }).Exists)
            {
                // The flag key contains the remote path, so each remote file is backed up at most
                // once per project. The flag is written only after the backup upload, so a failure
                // before that point means another backup attempt next time.
                if (!ConvertHelper.ToBoolean(project.SettingsDynamic["EverBackupedRemoteFile-" + rpath]))
                {
                    // make backup
                    var name = ZlpPathHelper.GetFileNameFromFilePath(pjob.AbsolutePath);
                    // Example: "web.config" becomes "web-Backup-<new GUID>.config". The GUID keeps
                    // repeated backups from colliding.
                    var backupFileName = ZlpPathHelper.GetFileNameWithoutExtension(pjob.AbsolutePath)
                        + "-Backup-" + System.Guid.NewGuid() + ZlpPathHelper.GetExtension(pjob.AbsolutePath);
                    var tempDir = TemporaryFileInTemporaryFolderHelper.CreateFolderOnly();
                    var tempPath = ZlpPathHelper.Combine(tempDir, backupFileName);

                    publishingEngine.DownloadFile(new DownloadFileInformation { Files = { new SingleDownloadFileInformation { RemoteFilePath = rpath, LocalFolderPath = tempDir } } });
                    // The download lands under the remote file's own name and is renamed before
                    // upload, so the backup goes up as a new file beside the live one.
                    ZlpSafeFileOperations.SafeMoveFile(ZlpPathHelper.Combine(tempDir, name), tempPath);
                    publishingEngine.SendFile(new SendFileInformation { Files = { new SingleSendFileInformation { LocalFilePath = tempPath, RemoteFolderPath = rfolder } } });
                    ZlpSafeFileOperations.SafeDeleteDirectory(tempDir);

                    project.SettingsDynamic["EverBackupedRemoteFile-" + rpath] = true;
                    // Flushed at once so the flag is stored even if the merge below fails.
                    project.SettingsDynamic.Flush();
                }

                // server has file, merge
                var topDir = TemporaryFileInTemporaryFolderHelper.CreateFolderOnly();
                // The downloaded copy is expected in topDir under the local file's name, which
                // matches the remote name because rpath ends with the same relative file path.
                var localPath = ZlpPathHelper.Combine(topDir, ZlpPathHelper.GetFileNameFromFilePath(pjob.AbsolutePath));
                publishingEngine.DownloadFile(new DownloadFileInformation { Files = { new SingleDownloadFileInformation { RemoteFilePath = rpath, LocalFolderPath = topDir } } });
                System.Text.Encoding encoding;
                // The encoding found when reading is passed back to WriteTextFile, so the merged
                // file keeps the server copy's encoding.
                var content = UnicodeString.ReadTextFile(new ZlpFileInfo(localPath), out encoding);
                var merged = checkInsertReplaceRewrites(content, (ModifyServerFileInformationUrlRewriteConfiguration)modifyInfo);
                UnicodeString.WriteTextFile(new ZlpFileInfo(localPath), merged, encoding, false, UnicodeString.HtmlCharSetChange.Leave);

                publishingEngine.SendFile(new SendFileInformation { Files = { new SingleSendFileInformation { LocalFilePath = localPath, RemoteFolderPath = rfolder } } });
                ZlpSafeFileOperations.SafeDeleteDirectory(topDir);
            }
            else
            {
                // Server does not have the file. Send as is.
                publishingEngine.SendFile(new SendFileInformation { Files = { new SingleSendFileInformation { LocalFilePath = pjob.AbsolutePath, RemoteFolderPath = rfolder } } });
            }
        }

        private static string checkInsertReplaceRewrites(string content, ModifyServerFileInformationUrlRewriteConfiguration modifyInfo)
        {
            // Only Apache and MicrosoftIis have mergers. Any other type throws after the download
            // and before the upload, so the server file stays unchanged.
            switch (modifyInfo.ServerType)
            {
                case UrlRewritingServerType.Apache:
                    return new ApacheRewriteTextMerger().Merge(content, modifyInfo.InMemoryFileContent);

                case UrlRewritingServerType.MicrosoftIis:
                    return new MicrosoftIisRewriteTextMerger().Merge(content, modifyInfo.InMemoryFileContent);
            }
            throw new System.ArgumentOutOfRangeException();
        }
    }
}
