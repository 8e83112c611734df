using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SyvaZa.Runtime.Main;
using SyvaZa.Runtime.Protocols.Base;
using Xunit;

namespace NorvoFen.Tests.Publishing
{
    /// <summary>
    /// What an engine is asked to do in the round trip besides uploading.
    /// </summary>
    [Flags]
    public enum RoundTrip
    {
        UploadOnly = 0,
        Exists = 1,
        Browse = 2,
        Download = 4,
        Remove = 8,
        All = Exists | Browse | Download | Remove
    }

    /// <summary>
    /// The routine that every publishing engine test runs: upload a small site folder, then (as far
    /// as the engine offers it) check a file, list the child folders, download the folder and one
    /// file, remove a file and the whole folder. The server's side is checked in the folder where
    /// the server keeps the files.
    /// </summary>
    public static class PublishingRoundTrip
    {
        private static readonly Dictionary<string, byte[]> Site = new Dictionary<string, byte[]>
        {
            ["index.html"] = System.Text.Encoding.UTF8.GetBytes("<html><body>Hello</body></html>"),
            ["css/site.css"] = System.Text.Encoding.UTF8.GetBytes("body { color: red; }"),
            ["img/logo.png"] = Enumerable.Range(0, 40000).Select(i => (byte)(i % 251)).ToArray(),
            ["img/old/logo.png"] = System.Text.Encoding.UTF8.GetBytes("old")
        };

        /// <param name="remoteBase">The site's folder as the engine names it.</param>
        /// <param name="serverFolder">The same folder on this machine's disk.</param>
        /// <param name="sendFolder">Upload with SendFolder rather than SendFile.</param>
        /// <param name="downloadsKeepRemotePath">Downloads land below their path relative to the server's
        /// root (hosting service, PHP script), not directly in the local folder.</param>
        public static void Run(BasePublishingEngine engine, string remoteBase, string serverFolder, RoundTrip steps,
            bool sendFolder = false, RecordingSink sink = null, bool downloadsKeepRemotePath = false)
        {
            string work = Path.Combine(Path.GetTempPath(), "publishing-" + Guid.NewGuid().ToString("N"));
            string local = Path.Combine(work, "site");
            try
            {
                foreach (var file in Site)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(local, file.Key)));
                    File.WriteAllBytes(Path.Combine(local, file.Key), file.Value);
                }

                engine.Open(new OpenInformation());
                if (sendFolder)
                {
                    var information = new SendFolderInformation { LocalRootFolderPath = local };
                    information.Folders.Add(new SingleSendFolderInformation { LocalFolderPath = local, RemoteFolderPath = remoteBase });
                    engine.SendFolder(information);
                }
                else
                {
                    var information = new SendFileInformation { LocalRootFolderPath = local };
                    foreach (var file in Site.Keys)
                        information.Files.Add(new SingleSendFileInformation
                        {
                            LocalFilePath = Path.Combine(local, file),
                            RemoteFolderPath = remote(remoteBase, Path.GetDirectoryName(file))
                        });
                    engine.SendFile(information);
                }
                foreach (var file in Site)
                    Assert.Equal(file.Value, File.ReadAllBytes(Path.Combine(serverFolder, file.Key)));
                if (sink != null) Assert.Equal(Site.Keys.Select(Path.GetFileName).OrderBy(n => n), sink.EndedUploads.OrderBy(n => n));

                if ((steps & RoundTrip.Exists) != 0)
                {
                    Assert.True(engine.FileExists(new FileExistsInformation { RemoteFilePath = remote(remoteBase, "css/site.css") }).Exists);
                    Assert.False(engine.FileExists(new FileExistsInformation { RemoteFilePath = remote(remoteBase, "missing.css") }).Exists);
                }

                if ((steps & RoundTrip.Browse) != 0)
                {
                    var folders = engine.BrowseFolderChildFolders(new BrowseFolderChildFoldersInformation { RemoteFolderPath = remoteBase }).Folders;
                    Assert.Equal(new[] { "css", "img" }, folders.Select(f => f.FolderName).OrderBy(n => n));
                }

                if ((steps & RoundTrip.Download) != 0)
                {
                    string downloaded = Path.Combine(work, "downloaded");
                    var folderInformation = new DownloadFolderInformation();
                    folderInformation.Folders.Add(new SingleDownloadFolderInformation { RemoteFolderPath = remoteBase, LocalFolderPath = downloaded });
                    engine.DownloadFolder(folderInformation);
                    string prefix = downloadsKeepRemotePath ? remoteBase : string.Empty;
                    foreach (var file in Site)
                        Assert.Equal(file.Value, File.ReadAllBytes(Path.Combine(downloaded, prefix, file.Key)));

                    string single = Path.Combine(work, "single");
                    Directory.CreateDirectory(single);
                    engine.DownloadFile(new DownloadFileInformation
                    {
                        Files = { new SingleDownloadFileInformation { RemoteFilePath = remote(remoteBase, "img/logo.png"), LocalFolderPath = single } }
                    });
                    Assert.Equal(Site["img/logo.png"], File.ReadAllBytes(Path.Combine(single, prefix, downloadsKeepRemotePath ? "img/logo.png" : "logo.png")));
                    Assert.Single(Directory.GetFiles(single, "*", SearchOption.AllDirectories));
                }

                if ((steps & RoundTrip.Remove) != 0)
                {
                    var fileInformation = new RemoveFileInformation();
                    fileInformation.RemoteFilePaths.Add(remote(remoteBase, "index.html"));
                    engine.RemoveFile(fileInformation);
                    Assert.False(File.Exists(Path.Combine(serverFolder, "index.html")));
                    Assert.True(File.Exists(Path.Combine(serverFolder, "css", "site.css")));

                    var folderInformation = new RemoveFolderInformation();
                    folderInformation.RemoteFolderPaths.Add(remoteBase);
                    engine.RemoveFolder(folderInformation);
                    Assert.False(Directory.Exists(serverFolder));

                    // Uploading after the folder's removal, then after its only file's, creates it again.
                    for (int i = 0; i < 2; i++)
                    {
                        var again = new SendFileInformation { LocalRootFolderPath = local };
                        again.Files.Add(new SingleSendFileInformation { LocalFilePath = Path.Combine(local, "css", "site.css"), RemoteFolderPath = remote(remoteBase, "css") });
                        engine.SendFile(again);
                        Assert.True(File.Exists(Path.Combine(serverFolder, "css", "site.css")));
                        fileInformation.RemoteFilePaths[0] = remote(remoteBase, "css/site.css");
                        engine.RemoveFile(fileInformation);
                    }
                }

                engine.Close(new CloseInformation());
            }
            finally
            {
                engine.Dispose();
                if (Directory.Exists(work)) Directory.Delete(work, true);
            }
        }

        private static string remote(string remoteBase, string relativePath) =>
            string.IsNullOrEmpty(relativePath) ? remoteBase : remoteBase.TrimEnd('/') + "/" + relativePath.Replace('\\', '/');
    }

    /// <summary>
    /// Records the files whose upload the engine reports as ended.
    /// </summary>
    public class RecordingSink : IPublishingEventSink
    {
        public List<string> EndedUploads { get; } = new List<string>();

        public void OnUploadProgress(BasePublishingEngine sender, EventArgs args)
        {
        }

        public void OnBatchUploadProgress(BasePublishingEngine sender, EventArgs args)
        {
        }

        public void OnStartUpload(BasePublishingEngine sender, EventArgs args)
        {
        }

        public void OnEndUpload(BasePublishingEngine sender, PublishingEventSinkEndUploadArgs args)
        {
            EndedUploads.Add(args.LocalFilePath.Name);
        }

        public void OnLog(BasePublishingEngine sender, PublishingEventSinkLogArgs args)
        {
        }
    }
}
