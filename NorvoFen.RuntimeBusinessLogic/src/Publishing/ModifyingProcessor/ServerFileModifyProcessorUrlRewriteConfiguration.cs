/*
 * Applies a URL rewrite change to a remote file. Remote paths are built from the job file's path
 * relative to the project's output base folder, placed under the server folder. If the remote file
 * exists, it is backed up once per remote path. It is then downloaded, merged with the stored
 * rewrite entries, written back in its original encoding and uploaded to the same remote folder.
 * If it does not exist, the local job file is uploaded unchanged. Temporary local folders are
 * deleted after each round trip.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBase.TemporaryFiles;
using NorvoFen.RuntimeBusinessLogic.Publishing.ModifyingInformation;
using NorvoFen.RuntimeBusinessLogic.Webbing.PublishingSettings;
using NorvoFen.RuntimeBusinessLogic.Webbing.UrlRewriting.Mergers;
using SyvaZa.Runtime.Main;
using SyvaZa.Runtime.Protocols.Base;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Publishing.ModifyingProcessor;

sealed class ServerFileModifyProcessorUrlRewriteConfiguration : ServerFileModifyProcessorBase
{
    public override async Task ModifyFileAsync(WebPublishingServer publishingServer, BasePublishingEngine publishingEngine, ModifyServerFileInformationBase modifyInfo, CancellationToken cancellationToken = default)
    {
        var publishJobInfo = modifyInfo.PublishJobInfo;
        var webProject = publishJobInfo.WebProject;

        var remoteFolderPath = publishingServer.ServerFolder;

        // Folder part of the job file relative to the output base folder, so the remote folder
        // mirrors the local layout under ServerFolder.
        var remoteRelativeFolderPath = ZspPathHelper.GetRelativePath(
            webProject.SettingsOutput.GetOutputBaseFolder().FullName,
            ZspPathHelper.SplitPath(publishJobInfo.AbsolutePath).DriveOrShareAndDirectory);

        // The same for the full file path, used to check for the remote file and to download it.
        var remoteRelativeFilePath = ZspPathHelper.GetRelativePath(
            webProject.SettingsOutput.GetOutputBaseFolder().FullName,
            publishJobInfo.AbsolutePath);

        remoteFolderPath = ZspPathHelper.CombineVirtual(remoteFolderPath, remoteRelativeFolderPath);

        var remoteFilePath = ZspPathHelper.CombineVirtual(publishingServer.ServerFolder, remoteRelativeFilePath);

        var fileExistsResult = await publishingEngine.FileExistsAsync(
            new FileExistsInformation
            {
                RemoteFilePath = remoteFilePath,
            },
            cancellationToken).ConfigureAwait(false);
        if (fileExistsResult.Exists)
        {
            // The backup runs only once per remote file path: a flag named
            // "EverBackupedRemoteFile-" plus the path is kept in the project's dynamic settings
            // and flushed after the backup upload.
            if (!ConvertHelper.ToBoolean(webProject.SettingsDynamic["EverBackupedRemoteFile-" + remoteFilePath]))
            {
                var remoteFileName = ZspPathHelper.GetFileNameFromFilePath(publishJobInfo.AbsolutePath);

                // The backup name adds "-Backup-" and a new GUID before the extension, e.g.
                // rules.conf becomes rules-Backup-<guid>.conf.
                string sFileName = ZspPathHelper.GetFileNameWithoutExtension(publishJobInfo.AbsolutePath) + "-Backup-" + Guid.NewGuid().ToString() + ZspPathHelper.GetExtension(publishJobInfo.AbsolutePath);

                // Backup file
                var localBackupFolderPath = TemporaryFileInTemporaryFolderHelper.CreateFolderOnly();
                var localBackupFilePath = ZspPathHelper.Combine(localBackupFolderPath, sFileName);
                {
                    {
                        var downloadFileInformation = new DownloadFileInformation();
                        downloadFileInformation.Files.Add(
                            new SingleDownloadFileInformation
                            {
                                RemoteFilePath = remoteFilePath,
                                LocalFolderPath = localBackupFolderPath,
                            });

                        await publishingEngine.DownloadFileAsync(downloadFileInformation, cancellationToken).ConfigureAwait(false);
                    }
                    // The download lands under the remote file's own name in the temporary folder;
                    // the move gives it the backup name before it is uploaded to the same remote
                    // folder.
                    ZspSafeFileOperations.SafeMoveFile(ZspPathHelper.Combine(localBackupFolderPath, remoteFileName), localBackupFilePath);
                    {
                        var sendFileInformation = new SendFileInformation();
                        sendFileInformation.Files.Add(
                            new SingleSendFileInformation
                            {
                                LocalFilePath = localBackupFilePath,
                                RemoteFolderPath = remoteFolderPath,
                            });
                        await publishingEngine.SendFileAsync(sendFileInformation, cancellationToken).ConfigureAwait(false);
                    }
                }
                // If any step above throws, these lines are skipped, the flag stays unset and the
                // backup is tried again next time.
                ZspSafeFileOperations.SafeDeleteDirectory(localBackupFolderPath);

                webProject.SettingsDynamic["EverBackupedRemoteFile-" + remoteFilePath] = true;
                webProject.SettingsDynamic.Flush();
            }

            // Add .htaccess entry and upload (again)

            {
                // Here localBackupFilePath holds the new temporary folder and
                // localBackupFolderPath the path of the downloaded file inside it.
                var localBackupFilePath = TemporaryFileInTemporaryFolderHelper.CreateFolderOnly();
                var localBackupFolderPath = ZspPathHelper.Combine(localBackupFilePath, ZspPathHelper.GetFileNameFromFilePath(publishJobInfo.AbsolutePath));
                var downloadFileInformation = new DownloadFileInformation();
                downloadFileInformation.Files.Add(
                    new SingleDownloadFileInformation
                    {
                        RemoteFilePath = remoteFilePath,
                        LocalFolderPath = localBackupFilePath,
                    });

                await publishingEngine.DownloadFileAsync(downloadFileInformation, cancellationToken).ConfigureAwait(false);
                // The detected encoding is reused for writing; the cast throws
                // InvalidCastException for any modify info that is not a URL rewrite
                // configuration.
                var content = checkInsertReplaceRewrites(UnicodeString.ReadTextFile(new FileInfo(localBackupFolderPath), out var encoding), (ModifyServerFileInformationUrlRewriteConfiguration)modifyInfo);
                UnicodeString.WriteTextFile(new FileInfo(localBackupFolderPath), content, encoding, false, UnicodeString.HtmlCharSetChange.Leave);
                var sendFileInformation = new SendFileInformation();
                sendFileInformation.Files.Add(
                    new SingleSendFileInformation
                    {
                        LocalFilePath = localBackupFolderPath,
                        RemoteFolderPath = remoteFolderPath,
                    });
                // The merged file keeps the remote file's name and goes to the same remote folder.
                await publishingEngine.SendFileAsync(sendFileInformation, cancellationToken).ConfigureAwait(false);
                ZspSafeFileOperations.SafeDeleteDirectory(localBackupFilePath);
            }
        }
        else
        {
            // No remote file yet: the local job file is uploaded as it is, without a merge.
            var sendFileInformation = new SendFileInformation();
            sendFileInformation.Files.Add(
                new SingleSendFileInformation
                {
                    LocalFilePath = publishJobInfo.AbsolutePath,
                    RemoteFolderPath = remoteFolderPath,
                });
            await publishingEngine.SendFileAsync(sendFileInformation, cancellationToken).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Merges the existing file text with the stored rewrite entries through the Apache rewrite
    /// merger and returns the new text.
    /// </summary>
    private static string checkInsertReplaceRewrites(string content, ModifyServerFileInformationUrlRewriteConfiguration modifyInfo)
    {
        var apacheRewriteTextMerger = new ApacheRewriteTextMerger();
        return apacheRewriteTextMerger.Merge(content, modifyInfo.InMemoryFileContent);
    }
}
