using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Webbing.PublishingSettings;
using NorvoFen.Tests.RuntimeBusinessLogic.TestProject;
using Xunit;

namespace NorvoFen.Tests.RuntimeBusinessLogic.Projects
{
    public class PublishingSettingsTests
    {
        [Fact]
        public void Publishing_server_is_stored_with_its_password_encrypted_and_read_back_after_reopening()
        {
            using (var test = TestWebProject.Create())
            {
                var project = test.Project;
                project.SettingsPublishing.PublishingServer = new WebPublishingServer(project)
                {
                    WebPublishingProtocol = WebPublishingProtocolType.Sftp, ServerName = "127.0.0.1", UserName = "web", Password = "s3cret-pw"
                };
                project.SettingsPublishing.Store();

                var stored = (string)project.SettingsDynamic["publishingSettings"];
                Assert.Contains("127.0.0.1", stored);
                Assert.DoesNotContain("s3cret-pw", stored);

                project.FullyCloseWebProject();
                project.ReopenWebProject(test.FolderPath);
                var server = project.SettingsPublishing.PublishingServer;
                Assert.Equal(WebPublishingProtocolType.Sftp, server.WebPublishingProtocol);
                Assert.Equal("web", server.UserName);
                Assert.Equal("s3cret-pw", server.Password);
            }
        }
    }
}
