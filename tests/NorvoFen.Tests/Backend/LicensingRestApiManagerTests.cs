using System;
using System.Threading.Tasks;
using NorvoFen.BackendRuntime.WebApiAccessor;
using NorvoFen.BackendRuntime.WebApiAccessor.Models.Licensing;
using Xunit;

namespace NorvoFen.Tests.Backend
{
    [Collection("Backend")]
    public class LicensingRestApiManagerTests
    {
        private readonly BackendFixture _backend;

        public LicensingRestApiManagerTests(BackendFixture backend)
        {
            _backend = backend;
        }

        [Fact]
        public async Task ActivationAndDeactivationAreRefused()
        {
            var manager = new LicensingRestApiManager(_backend.ServerInformation);

            var activate = await Assert.ThrowsAsync<Exception>(() => manager.ActivateLicense(
                new LicenseActivationActivateRequestApiModel { LicenseKey = "ZP12E-4K7Q-2M9X-8H3D-5T6W", InstallationId = "pc-1" }));
            Assert.Contains("LicensingRestApiManager.ActivateLicense", activate.Message);
            Assert.Contains("403", activate.InnerException.Message);

            var deactivate = Assert.Throws<Exception>(() => manager.DeactivateLicenseSync(
                new LicenseActivationDeactivateRequestApiModel { LicenseKey = "ZP12E-4K7Q-2M9X-8H3D-5T6W", InstallationId = "pc-1" }));
            Assert.Contains("403", deactivate.InnerException.Message);
        }
    }
}
