using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using NorvoFen.RuntimeBusinessLogic.BuildPublish;
using NorvoFen.RuntimeBusinessLogic.BuildPublish.Publish;
using NorvoFen.RuntimeBusinessLogic.Publishing;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Layouts.Tools;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Webbing.PublishingSettings;
using NorvoFen.Tests.RuntimeBusinessLogic.TestProject;
using Xunit;

namespace NorvoFen.Tests.RuntimeBusinessLogic.Publishing
{
    /// <summary>
    /// Publishes the test project's output through 006's publish queue (PublishParameterInfo,
    /// PublishEngineManager) with the file engine and to the FTP and SFTP servers that
    /// tests/servers/start-ftp-ssh.sh starts (same variables and defaults as the 025 tests).
    /// </summary>
    public class PublishingTests
    {
        internal static readonly string User = setting("NORVOFEN_TEST_USER", "norvofentest");
        internal static readonly string Password = setting("NORVOFEN_TEST_PASSWORD", "Norvofen-Test-1");
        internal static readonly int FtpPort = int.Parse(setting("NORVOFEN_TEST_FTP_PORT", "2121"));
        private static readonly int SshPort = int.Parse(setting("NORVOFEN_TEST_SSH_PORT", "2222"));
        internal static readonly string Home = setting("NORVOFEN_TEST_HOME", "/home/" + User);

        private static string setting(string name, string fallback) => Environment.GetEnvironmentVariable(name) ?? fallback;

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
        /// The first run sends every queued output file and page; the second sends only the page queued
        /// since (of the remote files that the test changed, only the page's is sent again) and removes
        /// the file whose removal was queued.
        /// </summary>
        private static async Task publishThenRepublish(WebPublishingProtocolType protocol)
        {
            var site = Path.Combine(Home, "pub-" + Guid.NewGuid().ToString("N"));
            try
            {
                using var testProject = TestWebProject.Create();
                var project = testProject.Project;
                project.SettingsPublishing.PublishingServer = Server(project, protocol, site);
                project.SettingsPublishing.Store();

                var output = OutputFiles.Make(project);
                var home = OutputFiles.Home(project);
                var homeFile = OutputFiles.PageOutput(project, home);
                OutputFiles.Queue(project, output);
                OutputFiles.QueuePage(project, home);
                await publish(project);
                foreach (var file in output.Append(homeFile))
                {
                    Assert.Equal(File.ReadAllText(file.FullName), File.ReadAllText(OutputFiles.Remote(project, file, site)));
                }
                var count = project.PublishCount;

                // A build would write the page anew; the remote copies tell which files the second run sends.
                File.WriteAllText(OutputFiles.Remote(project, homeFile, site), "stale");
                File.WriteAllText(OutputFiles.Remote(project, output[0], site), "left alone");
                OutputFiles.QueuePage(project, home);
                var removed = output.Single(f => f.Name == "style.css");
                using (var manager = new PublishFileOperationManager(project, new StoreInformation(OutputFlavor.Output)))
                {
                    manager.AddTodoJobDelete(removed);
                }
                await publish(project);

                Assert.Equal(File.ReadAllText(homeFile.FullName), File.ReadAllText(OutputFiles.Remote(project, homeFile, site)));
                Assert.Equal("left alone", File.ReadAllText(OutputFiles.Remote(project, output[0], site)));
                Assert.False(File.Exists(OutputFiles.Remote(project, removed, site)));
                Assert.Equal(count + 1, project.PublishCount);
            }
            finally
            {
                if (Directory.Exists(site)) Directory.Delete(site, true);
            }
        }

        private static async Task publish(WebProject project, bool everything = false)
        {
            var parameters = new PublishParameterInfo(project, new StoreInformation(OutputFlavor.Output));
            if (everything) parameters.AutoConfigureForRepublish(ListFillMode.FillLists);
            else parameters.AutoConfigureForPublish(ListFillMode.FillLists);
            await using var manager = new PublishEngineManager(project, null, null);
            await manager.ProcessAsync(parameters);
        }

        /// <summary>Publishing everything again sends every page's output, queued or not.</summary>
        [Fact]
        public async Task RepublishingSendsEveryPage()
        {
            using var testProject = TestWebProject.Create();
            var project = testProject.Project;
            var site = Path.Combine(testProject.FolderPath, "site");
            project.SettingsPublishing.PublishingServer = Server(project, WebPublishingProtocolType.FileCopy, site);
            var pages = project.PageManager.GetAllPagesDeep(PageActiveMode.Active, PageDirtyMode.All, null).Select(p => OutputFiles.PageOutput(project, p)).ToList();

            await publish(project, everything: true);

            Assert.Equal(3, pages.Count);
            Assert.All(pages, page => Assert.Equal(File.ReadAllText(page.FullName), File.ReadAllText(OutputFiles.Remote(project, page, site))));
        }

        [Fact]
        public async Task FreewareDoesNotPublishAProjectWhosePublishingIsDisabled()
        {
            using var testProject = TestWebProject.Create();
            var project = testProject.Project;
            var folder = Path.Combine(testProject.FolderPath, "site");
            project.SettingsPublishing.PublishingServer = Server(project, WebPublishingProtocolType.FileCopy, folder);
            new PublishForbiddenController(project).StorePublishingDisabled(true, "{}");
            OutputFiles.Queue(project, OutputFiles.Make(project));

            var ex = await Assert.ThrowsAsync<PublishForbiddenException>(() => publish(project));
            Assert.Equal("{}", ex.AdditionalJson);
            Assert.False(Directory.Exists(folder));
        }
    }

    /// <summary>The project's output files and the publish jobs that a build queues for them.</summary>
    internal static class OutputFiles
    {
        public static FileInfo[] Make(WebProject project)
        {
            var output = project.SettingsOutput.GetOutputBaseFolder();
            Directory.CreateDirectory(Path.Combine(output.FullName, "media"));
            File.WriteAllText(Path.Combine(output.FullName, "index.html"), "<html><body>Start</body></html>");
            File.WriteAllText(Path.Combine(output.FullName, "about.html"), "<html><body>About</body></html>");
            File.WriteAllText(Path.Combine(output.FullName, "media", "style.css"), "body { color: #123; }");
            return output.GetFiles("*", SearchOption.AllDirectories).OrderBy(f => f.FullName).ToArray();
        }

        public static void Queue(WebProject project, params FileInfo[] files)
        {
            using var manager = new PublishFileOperationManager(project, new StoreInformation(OutputFlavor.Output));
            foreach (var file in files) manager.AddTodoJobCopy(file);
            manager.FlushJobs();
        }

        public static WebPage Home(WebProject project) =>
            project.PageManager.GetAllPagesDeep(PageActiveMode.Active, PageDirtyMode.All, null).First(p => p.Name == "Home");

        /// <summary>The page's output file, as a build writes it.</summary>
        public static FileInfo PageOutput(WebProject project, WebPage page)
        {
            var file = project.PageManager.GetAbsolutePageOutputFilePath(page, project.GetLayout(true), new StoreInformation(OutputFlavor.Output));
            Directory.CreateDirectory(file.DirectoryName);
            File.WriteAllText(file.FullName, "<html><body>" + page.Name + "</body></html>");
            return file;
        }

        public static void QueuePage(WebProject project, WebPage page)
        {
            using var manager = new PublishFileOperationManager(project, new StoreInformation(OutputFlavor.Output));
            manager.AddTodoJobCopyPage(page);
            manager.FlushJobs();
        }

        public static string Remote(WebProject project, FileInfo file, string site) =>
            Path.Combine(site, file.FullName.Substring(project.SettingsOutput.GetOutputBaseFolder().FullName.TrimEnd('/').Length + 1));
    }
}
