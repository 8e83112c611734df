using System.IO;
using System.Security.Cryptography;
using System.Threading.Tasks;
using NorvoFen.BackendRuntime.WebApiAccessor;
using NorvoFen.BackendRuntime.WebApiAccessor.Models.ProgramUpdates;
using Xunit;

namespace NorvoFen.Tests.Backend
{
    [Collection("Backend")]
    public class ProgramUpdatesRestApiManagerTests
    {
        private readonly BackendFixture _backend;

        public ProgramUpdatesRestApiManagerTests(BackendFixture backend)
        {
            _backend = backend;
        }

        [Fact]
        public async Task ChecksForAnUpdateAndGetsItsDownload()
        {
            var manager = new ProgramUpdatesRestApiManager(_backend.ServerInformation);
            var request = new ProgramUpdateCheckRequestApiModel { ProtocolVersion = 2, CurrentVersionStringToCheckAgainst = "17.2.1" };

            var check = await manager.IsUpdatePresent(request);
            Assert.True(check.IsPresent);
            Assert.Equal(2, check.CatalogProtocolVersion);
            Assert.Equal("17.2.5", check.MaintenanceUpdate.VersionNumber);
            Assert.Equal("18.0.1", check.MajorUpgrade.VersionNumber);
            Assert.True(check.IsMajorUpdate);

            request.SelectedReleaseId = check.MaintenanceUpdate.ReleaseId;
            var download = await manager.DownloadUpdate2(request);
            Assert.Equal("setup-17.2.5.exe", download.FileName);
            using (var sha = SHA256.Create())
            {
                var bytes = File.ReadAllBytes(Path.Combine(_backend.ContentFolder, "program-updates", download.FileName));
                Assert.Equal(System.BitConverter.ToString(sha.ComputeHash(bytes)).Replace("-", "").ToLowerInvariant(), download.Sha256);
            }

            // The newest version has nothing newer.
            Assert.False((await manager.IsUpdatePresent(new ProgramUpdateCheckRequestApiModel { CurrentVersionStringToCheckAgainst = "18.0.1" })).IsPresent);
        }
    }
}
