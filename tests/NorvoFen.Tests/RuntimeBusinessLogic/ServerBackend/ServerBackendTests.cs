using System;
using System.IO;
using System.Linq;
using NorvoFen.RuntimeBase.Http;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.ServerBackend.Controllers;
using NorvoFen.RuntimeBusinessLogic.ServerBackend.Models;
using NorvoFen.RuntimeBusinessLogic.ServerBackend.RemoteWebApi;
using NorvoFen.RuntimeBusinessLogic.ServerBackend.Rendering;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.Tests.RuntimeBusinessLogic.TestProject;
using PhpBackendServer;
using Xunit;

namespace NorvoFen.Tests.RuntimeBusinessLogic.ServerBackend
{
    /// <summary>
    /// Syncs test projects with the user's PHP backend (stubs/PhpBackendServer on 127.0.0.1) through
    /// 006's server backend controllers, as the editor calls them.
    /// </summary>
    public class ServerBackendTests : IDisposable
    {
        private readonly string _dataFolder = Path.Combine(Path.GetTempPath(), "zp-backend-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(_dataFolder)) Directory.Delete(_dataFolder, true);
        }

        /// <summary>What the editor hands the controllers: the project, the server's address and a web client.</summary>
        private sealed class WebClientExecutor : IServerBackendWebApiCallingExecutor
        {
            public void DoCallServerBackendWebApi(ServerBackendWebApiCalleeDelegate del)
            {
                using var client = new WebClientEnhanced();
                del(client);
            }
        }

        private static ServerBackendWebApiCallerInformation information(WebProject project, PhpBackendService service) => new()
        {
            Project = project,
            GlobalFolderEnvironment = project.Context.GlobalFolderEnvironment,
            WwwAddressWithProtocol = service.SiteUri.ToString(),
            ServerBackendWebApiCallingExecutor = new WebClientExecutor(),
            DatabaseCloserAndOpener = new IntelliDatabaseAutoCloseAndOpener(project),
        };

        private static ServerBackendSettingsController settings(WebProject project) =>
            new(project, project.Context.GlobalFolderEnvironment);

        [Fact]
        public void AuthenticatesPingsNotifiesPutsAProjectAndUpdatesAnotherCheckoutFromIt()
        {
            using var first = TestWebProject.Create();
            using var second = TestWebProject.Create();
            var apiKey = settings(first.Project).ServerApiKey;
            // The new key has the published backend copied again, though no newer version is there.
            Assert.True(new ServerBackendDirtyController(first.Project, false).MustCopyServerBackendFiles(OutputFlavor.Output));
            using var service = new PhpBackendService(_dataFolder, apiKey);
            var info = information(first.Project, service);

            var authentication = new ServerBackendWebApiCaller(info).Authenticate();
            Assert.False(string.IsNullOrEmpty(authentication.AuthToken));
            Assert.Contains(Uri.EscapeDataString(authentication.AuthToken), authentication.Url);

            var pong = new PingServerController(first.Project, info).Ping(new PingSendModel
            {
                Action = "hello", Values = new[] { new PingPair { Name = "a", Value = "1" } }
            });
            Assert.Equal("hello", pong.Action);
            Assert.Equal("1", pong.Values.Single(p => p.Name == "a").Value);

            Assert.Equal("published", new NotifyServerController(first.Project, info).Notify(new NotifySendModel { NotifyAction = "published" }).Action);

            File.WriteAllText(Path.Combine(first.FolderPath, "old.txt"), "old");
            new PutProjectOnServerController(info).Put(true, null, false, null, false, null);
            Assert.False(string.IsNullOrEmpty(settings(first.Project).MyProjectToken));
            Assert.Equal(1, settings(first.Project).MyLastCommitRevision);

            // The second copy is another checkout of that revision: its files and its sync state.
            foreach (var name in new[] { "old.txt", "syncsettings.json" })
                File.Copy(Path.Combine(first.FolderPath, name), Path.Combine(second.FolderPath, name));
            second.Project.SettingsDynamic["server-backend-api-key"] = apiKey;
            second.Project.SettingsDynamic.Flush();

            File.Delete(Path.Combine(first.FolderPath, "old.txt"));
            File.WriteAllText(Path.Combine(first.FolderPath, "new.txt"), "new");
            var put = new PutProjectOnServerController(info);
            var changes = put.HasAnyModificationsSinceLastSync();
            Assert.Contains("new.txt", changes.DiffItemsModified.Select(i => i.Path));
            Assert.Equal(new[] { "old.txt" }, changes.DiffItemsRemoved.Select(i => i.Path));
            put.Put(false, changes, false, null, false, null);
            Assert.Equal(2, settings(first.Project).MyLastCommitRevision);

            var update = new UpdateExistingProjectFromServerController(information(second.Project, service));
            Assert.True(update.CheckIsSaveToDownload(false, null).NeedDownload);
            Assert.True(update.DoDownload(false, null).DownloadedAnything);
            Assert.Equal("new", File.ReadAllText(Path.Combine(second.FolderPath, "new.txt")));
            Assert.False(File.Exists(Path.Combine(second.FolderPath, "old.txt")));
            Assert.Equal(2, settings(second.Project).MyLastCommitRevision);
            Assert.False(update.CheckIsSaveToDownload(false, null).NeedDownload);
        }
    }
}
