using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using NorvoFen.LicensingV125;
using NorvoFen.RuntimeApp.AppHost;
using Xunit;

namespace NorvoFen.Tests.RuntimeApp
{
    public class RuntimeAppHostTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "runtime-app-" + Guid.NewGuid().ToString("N"));

        private static readonly string BinFolder = Path.GetDirectoryName(typeof(SeoReleatedStatistics).Assembly.Location);

        public void Dispose()
        {
            File.Delete(Path.Combine(BinFolder, "id.bin"));
            File.Delete(Path.Combine(BinFolder, "installed.bin"));
            if (Directory.Exists(_folder)) Directory.Delete(_folder, true);
        }

        private string settingsFolder => Path.Combine(_folder, "Settings");

        private static string setting(string filePath, string name) =>
            XDocument.Load(filePath).Root.Elements("setting").SingleOrDefault(e => (string)e.Attribute("name") == name)?.Value;

        private string userSettingsFilePath =>
            Directory.GetFiles(settingsFolder, "settings-*.xml").Single();

        [Fact]
        public void HostStartsAndExitsWritingAndReadingItsSettings()
        {
            var first = new RuntimeAppTestHost(_folder);
            first.Start();
            Assert.False(first.GlobalSettingsFilePathExistsOnStartup);
            first.Exit();

            // The global file holds the licence the unlicensed start set (freeware), the user file the statistics.
            var globalFilePath = Path.Combine(settingsFolder, "settings.xml");
            Assert.True(LicenseManager.IsFreewareLicense(setting(globalFilePath, "LicenseKey")));
            Assert.Equal("False", setting(userSettingsFilePath, "FirstStart"));
            Assert.Equal("2", setting(userSettingsFilePath, "StartCount"));

            var second = new RuntimeAppTestHost(_folder);
            second.Start();
            Assert.True(second.GlobalSettingsFilePathExistsOnStartup);
            Assert.False(SeoReleatedStatistics.Instance.IsFirstStart);
            Assert.Equal(2, SeoReleatedStatistics.Instance.StartCount);
            Assert.True(LicenseManager.Instance.IsFreeware);
            second.Exit();
            Assert.Equal("3", setting(userSettingsFilePath, "StartCount"));
        }

        [Fact]
        public void UsageStatisticsAreWritten()
        {
            File.WriteAllText(Path.Combine(BinFolder, "installed.bin"), string.Empty);
            var host = new RuntimeAppTestHost(_folder);
            host.Start();
            var storedID = SeoReleatedStatistics.UniqueInstallationID;
            Assert.StartsWith("M-", storedID);
            SeoReleatedStatistics.Instance.NotifyWebsitePublished("https://example.test/");
            SeoReleatedStatistics.Instance.NotifyWebsitePublished("https://example.test/");
            Assert.Equal(1, SeoReleatedStatistics.Instance.DifferentPublishedWebsitesCount);
            host.Exit();

            // The finish removes the installation mark and stores the ID, the counts and the version started.
            Assert.False(File.Exists(Path.Combine(BinFolder, "installed.bin")));
            Assert.Equal(storedID, setting(userSettingsFilePath, "UniqueInstallationID"));
            Assert.Equal("2", setting(userSettingsFilePath, "StartCount"));
            Assert.NotNull(setting(userSettingsFilePath, "FirstStartAtVersion"));

            // An id.bin beside the program stands for the stored ID.
            File.WriteAllText(Path.Combine(BinFolder, "id.bin"), "  ID-FROM-FILE \r\n");
            Assert.Equal("ID-FROM-FILE", SeoReleatedStatistics.UniqueInstallationID);
        }

        [Fact]
        public void CorruptSettingsFileIsMovedAsideAndTheHostStarts()
        {
            Directory.CreateDirectory(settingsFolder);
            var globalFilePath = Path.Combine(settingsFolder, "settings.xml");
            File.WriteAllText(globalFilePath, "<settings><setting name=\"LicenseKey\">");

            var host = new RuntimeAppTestHost(_folder);
            host.Start();
            host.Exit();

            Assert.Single(Directory.GetFiles(settingsFolder, "settings.xml.corrupt-*.xml"));
            Assert.True(LicenseManager.IsFreewareLicense(setting(globalFilePath, "LicenseKey")));
        }
    }
}
