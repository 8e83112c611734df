using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using HostingServer;
using TordaLor.ClientRuntime;
using Xunit;

namespace NorvoFen.Tests.Hosting
{
    public class HostingClientEngineTests : IDisposable
    {
        private readonly string _folderPath = Path.Combine(Path.GetTempPath(), "hosting-" + Guid.NewGuid().ToString("N"));
        private readonly HostingService _service;

        public HostingClientEngineTests()
        {
            _service = new HostingService(Path.Combine(_folderPath, "server"));
        }

        public void Dispose()
        {
            _service.Dispose();
            Directory.Delete(_folderPath, true);
        }

        private HostingClientEngine engine(string user = "user@example.com")
        {
            var result = new HostingClientEngine();
            result.Configure(new HostingClientConfiguration
            {
                ApiKey = "key",
                ProducerUserEMailAddress = user,
                ProducerUserPassword = "password",
                ServerWebServiceUri = _service.ServiceUri,
                ChunkSizeBytes = 1000
            });
            return result;
        }

        /// <summary>
        /// Uploads a local folder, file by file in 1000-byte chunks, below "site".
        /// </summary>
        private string[] uploadSite(params (string path, int size)[] files)
        {
            var local = Path.Combine(_folderPath, "local");
            foreach (var (path, size) in files)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(local, path)));
                File.WriteAllBytes(Path.Combine(local, path), Enumerable.Range(0, size).Select(i => (byte)(i % 251)).ToArray());
            }
            engine().SendFiles(files.Select(f => new HostingClientFilePathInfo
            {
                LocalFilePath = Path.Combine(local, f.path),
                RemoteFilePath = "site/" + f.path
            }).ToArray());
            return files.Select(f => Path.Combine(local, f.path)).ToArray();
        }

        private string serverPath(string relativePath) => Path.Combine(_service.RootFolderPath, relativePath);

        [Fact]
        public void UploadsAFolderInChunksAndListsIt()
        {
            var local = uploadSite(("index.html", 2500), ("img/logo.png", 1000), ("empty.txt", 0));

            Assert.Equal(File.ReadAllBytes(local[0]), File.ReadAllBytes(serverPath("site/index.html")));
            Assert.Equal(File.ReadAllBytes(local[1]), File.ReadAllBytes(serverPath("site/img/logo.png")));
            Assert.Equal(0, new FileInfo(serverPath("site/empty.txt")).Length);

            var remote = engine().GetRemoteFiles("site").OrderBy(f => f.RelativeFilePathToRoot).ToArray();
            Assert.Equal(new[] { "site/empty.txt", "site/img/logo.png", "site/index.html" }, remote.Select(f => f.RelativeFilePathToRoot));
            Assert.Equal(new[] { "empty.txt", "img/logo.png", "index.html" }, remote.Select(f => f.RelativeFilePathToRequestedFolder));
            Assert.Equal(new long[] { 0, 1000, 2500 }, remote.Select(f => f.FileSize));
            Assert.Equal(new[] { "site/index.html" }, engine().GetRemoteFiles("site", "*.html", false).Select(f => f.RelativeFilePathToRoot));
        }

        [Fact]
        public void ChecksAndDownloadsFiles()
        {
            var local = uploadSite(("img/logo.png", 1500));
            var target = Directory.CreateDirectory(Path.Combine(_folderPath, "download")).FullName;

            Assert.True(engine().FileExists("site/img/logo.png"));
            Assert.False(engine().FileExists("site/img/missing.png"));
            var downloaded = engine().DownloadFile("site/img/logo.png", target);
            Assert.Equal(Path.Combine(target, "logo.png"), downloaded);
            Assert.Equal(File.ReadAllBytes(local[0]), File.ReadAllBytes(downloaded));

            // The service's fault comes back as the bare message.
            var ex = Assert.Throws<Exception>(() => engine().DownloadFile("site/missing.png", target));
            Assert.Equal("File 'site/missing.png' does not exist.", ex.Message);
        }

        [Fact]
        public void RemovesFilesAndFolders()
        {
            uploadSite(("a.txt", 10), ("b.txt", 10), ("full/c.txt", 10), ("empty/d.txt", 10));

            engine().RemoveFiles(new[] { "site/a.txt", "site/empty/d.txt" });
            Assert.False(File.Exists(serverPath("site/a.txt")));
            Assert.True(File.Exists(serverPath("site/b.txt")));

            engine().RemoveFolders(new[] { "site/full", "site/empty" }, true);
            Assert.True(Directory.Exists(serverPath("site/full")));
            Assert.False(Directory.Exists(serverPath("site/empty")));

            engine().RemoveFolders(new[] { "site" }, false);
            Assert.False(Directory.Exists(serverPath("site")));
        }

        [Fact]
        public void RunsACommand()
        {
            uploadSite(("data/x.txt", 10));

            var result = engine().ExecuteCommand(new HostingCommandInformation { CommandName = "SITE CHMOD 777 site/data" });
            Assert.Equal("site/data", result.Result["Path"]);
            var stat = Process.Start(new ProcessStartInfo("stat", $"-c %a \"{serverPath("site/data")}\"") { UseShellExecute = false, RedirectStandardOutput = true });
            Assert.Equal("777", stat.StandardOutput.ReadToEnd().Trim());

            var ex = Assert.Throws<Exception>(() => engine().ExecuteCommand(new HostingCommandInformation { CommandName = "REBOOT" }));
            Assert.Equal("Unknown command 'REBOOT'.", ex.Message);
        }

        [Fact]
        public void GetsServerInformation()
        {
            Assert.Equal(_service.BaseUrl, engine().GetServerInformation().PublicRootUrl);
        }

        [Fact]
        public async Task ClaimsASubdomainAsynchronously()
        {
            var shop = new HostingSubdomainAvailabilityInformation { DesiredSubdomain = "shop" };
            Assert.True((await engine().GetSubdomainAvailabilityAsync(shop)).IsSuccess);
            Assert.False((await engine().GetSubdomainAvailabilityAsync(new HostingSubdomainAvailabilityInformation { DesiredSubdomain = "no_underscores" })).IsSuccess);

            var information = await engine().GetServerInformationAsync(new HostingServerInformationInformation { DesiredSubdomain = "shop" });
            Assert.StartsWith("http://shop.localhost:", information.PublicRootUrl);
            Assert.Equal(information.PublicRootUrl, engine().GetServerInformation().PublicRootUrl);

            Assert.False((await engine("other@example.com").GetSubdomainAvailabilityAsync(shop)).IsSuccess);
            var ex = await Assert.ThrowsAsync<Exception>(() => engine("other@example.com").GetServerInformationAsync(new HostingServerInformationInformation { DesiredSubdomain = "shop" }));
            Assert.Equal("Subdomain 'shop' is not available.", ex.Message);
        }
    }
}
