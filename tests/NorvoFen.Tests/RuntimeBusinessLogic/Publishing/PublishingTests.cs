using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using HostingServer;
using NorvoFen.RuntimeBusinessLogic.BuildPublish;
using NorvoFen.RuntimeBusinessLogic.BuildPublish.Build;
using NorvoFen.RuntimeBusinessLogic.BuildPublish.Publish;
using NorvoFen.RuntimeBusinessLogic.Publishing;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Webbing.PublishingSettings;
using NorvoFen.Tests.Backend;
using NorvoFen.Tests.RuntimeBusinessLogic.Rendering;
using NorvoFen.Tests.RuntimeBusinessLogic.TestProject;
using Xunit;
using static NorvoFen.Tests.Publishing.ServerEngineTests;

namespace NorvoFen.Tests.RuntimeBusinessLogic.Publishing
{
    /// <summary>
    /// Publishes the test project's output through 006's publish queue (PublishParameterInfo,
    /// PublishEngineManager) with the file engine, to the FTP and SFTP servers that
    /// tests/servers/start-ftp-ssh.sh starts (their settings are the 025 tests') and to the hosting stand-in.
    /// </summary>
    public class PublishingTests
    {
        /// <summary>A publishing server of the given protocol; the site folder is a new one below the test user's home.</summary>
        internal static WebPublishingServer Server(WebProject project, WebPublishingProtocolType protocol, string site)
        {
            var server = new WebPublishingServer(project) { WebPublishingProtocol = protocol, ServerName = "127.0.0.1", ServerFolder = site };
            if (protocol != WebPublishingProtocolType.FileCopy)
            {
                server.Port = protocol == WebPublishingProtocolType.Sftp ? SshPort : FtpPort;
                server.UserName = User;
                server.Password = Password;
            }
            return server;
        }

        [Fact]
        public Task PublishesToAFolderThenOnlyChanges() => publishThenRepublish(WebPublishingProtocolType.FileCopy);

        [Fact]
        public Task PublishesOverFtpThenOnlyChanges() => publishThenRepublish(WebPublishingProtocolType.Ftp);

        [Fact]
        public Task PublishesOverSftpThenOnlyChanges() => publishThenRepublish(WebPublishingProtocolType.Sftp);

        /// <summary>
        /// A full rebuild queues its output and the first run sends all of it; after one page is changed
        /// and built again, the second run sends only that page (of the remote files that the test
        /// changed, only the page's is sent again) and removes the file whose removal was queued.
        /// </summary>
        private static async Task publishThenRepublish(WebPublishingProtocolType protocol)
        {
            var site = Path.Combine(Home, "pub-" + Guid.NewGuid().ToString("N"));
            try
            {
                using var testProject = RenderTestProject.Create();
                var project = testProject.Project;
                project.SettingsPublishing.PublishingServer = Server(project, protocol, site);
                project.SettingsPublishing.Store();
                var context = RenderTestProject.ContextOf(project);
                new FullRebuildAllController(context, OutputFlavor.Output).Run(RenderTestProject.GoOn());
                var output = Directory.GetFiles(RenderTestProject.OutputFolderPath(project), "*", SearchOption.AllDirectories);
                var index = Path.Combine(RenderTestProject.OutputFolderPath(project), "index.html");
                var teamFile = Path.Combine(RenderTestProject.OutputFolderPath(project), "team.html");

                await publish(project);
                Assert.Contains(teamFile, output);
                Assert.All(output, file => Assert.Equal(File.ReadAllBytes(file), File.ReadAllBytes(remote(project, file, site))));
                var count = project.PublishCount;

                var team = project.PageManager.GetAllPagesFlat(null).Single(p => p.Name == "Team");
                team.Name = "Crew";
                team.Store(StoreInformation.All);
                await new SinglePageBuildController(context, team.ID).RunAsync(RenderTestProject.GoOn());
                File.WriteAllText(remote(project, index, site), "left alone");
                var removed = output.First(f => f != index && f != teamFile);
                using (var manager = new PublishFileOperationManager(project, new StoreInformation(OutputFlavor.Output)))
                {
                    manager.AddTodoJobDelete(new FileInfo(removed));
                }
                await publish(project);

                Assert.Contains("<h1>Crew</h1>", File.ReadAllText(remote(project, teamFile, site)));
                Assert.Equal("left alone", File.ReadAllText(remote(project, index, site)));
                Assert.False(File.Exists(remote(project, removed, site)));
                Assert.Equal(count + 1, project.PublishCount);
            }
            finally
            {
                if (Directory.Exists(site)) Directory.Delete(site, true);
            }
        }

        private static string remote(WebProject project, string file, string site) =>
            Path.Combine(site, file.Substring(RenderTestProject.OutputFolderPath(project).TrimEnd('/').Length + 1));

        private static async Task publish(WebProject project, bool everything = false)
        {
            var parameters = new PublishParameterInfo(project, new StoreInformation(OutputFlavor.Output));
            if (everything) parameters.AutoConfigureForRepublish(ListFillMode.FillLists);
            else parameters.AutoConfigureForPublish(ListFillMode.FillLists);
            await using var manager = new PublishEngineManager(project, null, null);
            await manager.ProcessAsync(parameters);
        }

        /// <summary>With the hosting protocol, the built pages arrive at the hosting service that the app setting names.</summary>
        [Fact]
        public async Task PublishesToTheHostingServiceOfTheAppSetting()
        {
            using var testProject = RenderTestProject.Create();
            var project = testProject.Project;
            using var service = new HostingService(Path.Combine(testProject.FolderPath, "hosting"));
            BackendFixture.SetAppSettings(("alternativeHostingWebServiceUrl", service.ServiceUri.ToString()));
            var server = new WebPublishingServer(project) { WebPublishingProtocol = WebPublishingProtocolType.ProducerHosting, ServerFolder = "site" };
            server.ProducerHostingSettings.UserName = "me@example.com";
            server.ProducerHostingSettings.Password = "secret";
            project.SettingsPublishing.PublishingServer = server;
            new FullRebuildAllController(RenderTestProject.ContextOf(project), OutputFlavor.Output).Run(RenderTestProject.GoOn());

            await publish(project);

            var pages = Directory.GetFiles(RenderTestProject.OutputFolderPath(project), "*.html");
            Assert.Equal(3, pages.Length);
            Assert.All(pages, page => Assert.Equal(File.ReadAllText(page), File.ReadAllText(remote(project, page, Path.Combine(service.RootFolderPath, "site")))));
        }

        /// <summary>Publishing everything sends every page's output again, though no job is queued since the last run.</summary>
        [Fact]
        public async Task RepublishingSendsEveryPage()
        {
            using var testProject = RenderTestProject.Create();
            var project = testProject.Project;
            var site = Path.Combine(testProject.FolderPath, "site");
            project.SettingsPublishing.PublishingServer = Server(project, WebPublishingProtocolType.FileCopy, site);
            new FullRebuildAllController(RenderTestProject.ContextOf(project), OutputFlavor.Output).Run(RenderTestProject.GoOn());
            await publish(project);
            Directory.Delete(site, true);

            await publish(project, everything: true);

            var pages = Directory.GetFiles(RenderTestProject.OutputFolderPath(project), "*.html");
            Assert.Equal(new[] { "about.html", "index.html", "team.html" }, pages.Select(Path.GetFileName).OrderBy(n => n));
            Assert.All(pages, page => Assert.Equal(File.ReadAllText(page), File.ReadAllText(remote(project, page, site))));
        }

        [Fact]
        public async Task FreewareDoesNotPublishAProjectWhosePublishingIsDisabled()
        {
            using var testProject = TestWebProject.Create();
            var project = testProject.Project;
            var folder = Path.Combine(testProject.FolderPath, "site");
            project.SettingsPublishing.PublishingServer = Server(project, WebPublishingProtocolType.FileCopy, folder);
            new PublishForbiddenController(project).StorePublishingDisabled(true, "{}");
            var page = Path.Combine(Directory.CreateDirectory(RenderTestProject.OutputFolderPath(project)).FullName, "index.html");
            File.WriteAllText(page, "<html></html>");
            using (var manager = new PublishFileOperationManager(project, new StoreInformation(OutputFlavor.Output)))
            {
                manager.AddTodoJobCopy(new FileInfo(page));
            }

            var ex = await Assert.ThrowsAsync<PublishForbiddenException>(() => publish(project));
            Assert.Equal("{}", ex.AdditionalJson);
            Assert.False(Directory.Exists(folder));
        }
    }
}
