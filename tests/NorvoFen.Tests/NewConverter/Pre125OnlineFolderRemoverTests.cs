using System;
using System.IO;
using NorvoFen.RuntimeBusinessLogic.Webbing.PublishingSettings;
using NorvoFen.Tests.RuntimeBusinessLogic.TestProject;
using NorvoFen.Upgrading.NewConverterRuntime.Publishing;
using SyvaZa.Runtime.Main;
using SyvaZa.Runtime.Protocols.FtpProtocol;
using Xunit;
using static NorvoFen.Tests.Publishing.ServerEngineTests;

namespace NorvoFen.Tests.NewConverter
{
    /// <summary>
    /// The removal of a pre-1.25 site's folders at the next publishing, against the FTP server of
    /// tests/servers/start-ftp-ssh.sh (the publishing tests' settings).
    /// </summary>
    public class Pre125OnlineFolderRemoverTests : IDisposable
    {
        // The site's folder in the test user's home; the server sees the same absolute path.
        private readonly string _site = Path.Combine(Home, "pre125-" + Guid.NewGuid().ToString("N"));
        private readonly string _local = Path.Combine(Path.GetTempPath(), "pre125-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(_site)) Directory.Delete(_site, true);
            if (Directory.Exists(_local)) Directory.Delete(_local, true);
        }

        private const string GuestbookData = "media/Scripting/ServerSideScripting/PHP/GUESTBOOK_DATA";

        /// <summary>Publishes a site as a pre-1.25 project left it: PHP data below media/Scripting, and _media.</summary>
        private void publishOldSite()
        {
            Directory.CreateDirectory(Path.Combine(_local, GuestbookData));
            File.WriteAllText(Path.Combine(_local, GuestbookData, "entries.txt"), "path=" + GuestbookData + "/entries.txt");
            Directory.CreateDirectory(Path.Combine(_local, "_media"));
            File.WriteAllText(Path.Combine(_local, "_media", "old.css"), "body {}");
            File.WriteAllText(Path.Combine(_local, "index.html"), "<html></html>");

            using (var engine = new FtpEngine(null))
            {
                engine.Configure(new FtpConfiguration { ServerName = "127.0.0.1", Port = FtpPort, UserName = User, Password = Password });
                engine.Open(new OpenInformation());
                var information = new SendFolderInformation();
                information.Folders.Add(new SingleSendFolderInformation { LocalFolderPath = _local, RemoteFolderPath = _site });
                engine.SendFolder(information);
            }
        }

        [Fact]
        public void Pre125FoldersAreMovedAndRemovedOnTheServer()
        {
            publishOldSite();
            using (var testProject = TestWebProject.Create())
            {
                var project = testProject.Project;
                project.SettingsPublishing.PublishingServer = new WebPublishingServer(project)
                {
                    WebPublishingProtocol = WebPublishingProtocolType.Ftp,
                    ServerName = "127.0.0.1", Port = FtpPort, UserName = User, Password = Password, ServerFolder = _site
                };
                Pre125OnlineFolderRemover.MarkNeedRemove(project);

                Pre125OnlineFolderRemover.CheckNeedRemove(project);

                Assert.False(Pre125OnlineFolderRemover.NeedRemove(project));
                // The PHP data moved to its new place, its paths rewritten; the old folders are gone.
                Assert.Equal("path=assets/php/GUESTBOOK_DATA/entries.txt", File.ReadAllText(Path.Combine(_site, "assets/php/GUESTBOOK_DATA/entries.txt")));
                Assert.False(Directory.Exists(Path.Combine(_site, "_media")));
                Assert.False(Directory.Exists(Path.Combine(_site, "media/Scripting")));
                Assert.True(File.Exists(Path.Combine(_site, "index.html")));
            }
        }
    }
}
