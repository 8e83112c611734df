using System;
using System.IO;
using System.Xml;
using NorvoFen.RuntimeBase.App.AdditionalClientSettings;
using NorvoFen.RuntimeBase.Configuration;
using Ralvenor.VoyagerLibrary.Tools.Storage;
using Xunit;

namespace NorvoFen.Tests.RuntimeBase
{
    public class ConfigurationTests : IAdditionalClientSettingsEnvironment, IConfigurationFilePathProvider
    {
        private readonly DirectoryInfo _folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")));

        public DirectoryInfo MiscSettingsFolderPath => _folder;
        public FileInfo ExternalConfigurationFilePath => new FileInfo(Path.Combine(_folder.FullName, "external.config"));

        [Fact]
        public void ExternalConfigurationIsReadWrittenBackWholeAndTheTitleComesFromTheVersionAssembly()
        {
            File.WriteAllText(ExternalConfigurationFilePath.FullName,
                "<settings><add key=\"RowUpdatedZeroRecordsAffectedChangeStatus\" value=\"True\" /><add key=\"proxy\" value=\"none\" /></settings>");
            PersistanceHelper.Storage = new PersistentXmlFilePairStorage { FilePath = Path.Combine(_folder.FullName, "user.xml") };

            var configuration = new RuntimeBaseConfiguration(this);
            Assert.True(configuration.RowUpdatedZeroRecordsAffectedChangeStatus);
            Assert.Equal("none", configuration.ReadConfigurationValue("proxy"));
            Assert.Equal(StartupBehaviour.LoadLastProject, configuration.StartupBehaviour);

            configuration.PersistConfigurationValue("proxy", "http://127.0.0.1:3128");
            configuration.StartupBehaviour = StartupBehaviour.ShowCreateProjectForm;

            var doc = new XmlDocument();
            doc.Load(ExternalConfigurationFilePath.FullName);
            Assert.Equal(3, doc.SelectNodes("/settings/add").Count);
            var again = new RuntimeBaseConfiguration(this);
            Assert.Equal("http://127.0.0.1:3128", again.ReadConfigurationValue("proxy"));
            Assert.Equal(StartupBehaviour.ShowCreateProjectForm, again.StartupBehaviour);

            Assert.Equal("NorvoFen", RuntimeBaseConfiguration.ApplicationTitle);
            Assert.Equal("About NorvoFen", RuntimeBaseConfiguration.ReplaceApplicationTitle("About {ApplicationTitle}"));
        }

        [Fact]
        public void AdditionalClientSettingsAreReadFromTheirJsonFileUntilANewFileIsStored()
        {
            var controller = new AdditionalClientSettingsController(this);
            Assert.False(controller.GetValue("alternativeBackendBaseUrl", out _));

            controller.StoreNewFile("{ \"alternativeBackendBaseUrl\": \"http://127.0.0.1:8080/\", \"trace\": \"on\" }");
            Assert.True(controller.GetValue("alternativeBackendBaseUrl", out var url));
            Assert.Equal("http://127.0.0.1:8080/", url);
            Assert.False(controller.GetValue("AlternativeBackendBaseUrl", out _));

            controller.StoreNewFile(null);
            Assert.False(File.Exists(Path.Combine(_folder.FullName, "additional-client-settings.json")));
            Assert.False(controller.GetValue("trace", out _));
        }
    }
}
