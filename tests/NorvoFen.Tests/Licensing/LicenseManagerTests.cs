using System.Collections.Generic;
using System.Net;
using LicensingServer;
using NorvoFen.LicensingV12;
using NorvoFen.LicensingV125;
using Xunit;

namespace NorvoFen.Tests.Licensing
{
    public class LicenseManagerTests
    {
        /// <summary>
        /// A host's license storage, as 006, 020 and 027 hosts hand it to the license manager.
        /// </summary>
        private sealed class HostConnector : ILicensingAppHostConnector
        {
            public readonly Dictionary<string, object> Values = new Dictionary<string, object>();
            public readonly Dictionary<string, object> PreviousValues = new Dictionary<string, object>();
            public AppHostKind Kind = AppHostKind.Producer;
            public int ProjectFolderCount;

            public void StoreLicenseValue(string name, object value) => Values[name] = value?.ToString();
            public object RestoreLicenseValue(string name) => Values.TryGetValue(name, out var value) ? value : null;
            public object RestorePreviousLicenseValue(string name) => PreviousValues.TryGetValue(name, out var value) ? value : null;
            public AppHostKind GetCurrentAppHostKind() => Kind;
            public int GetCurrentFeatureValue(FeatureTypes featureType) => ProjectFolderCount;
            public void TerminateApplicationImmediately() { }
        }

        private sealed class Callback : ILicensingCallback
        {
            public readonly List<string> Statuses = new List<string>();
            public string ServiceUrl;

            public void LicenseActivationProgress(LicenseManager sender, LicenseActivationProgressEventArgs args) => Statuses.Add(args.Status);
            public IWebProxy GetProxy() => null;
            public string ReplaceDefaultBackendUrl(string url) => ServiceUrl;
            public Dictionary<string, string> GetAdditionalValues() => new Dictionary<string, string> { { "test", "1" } };
        }

        [Fact]
        public void FirstStartStoresTheFreewareLicenseAndTheNextStartRestoresIt()
        {
            var host = new HostConnector();
            var first = new LicenseManager(host);
            first.RestoreLicenseFromPersistentStorage();

            var storedKey = (string)host.Values["LicenseKey"];
            Assert.True(LicenseManager.IsFreewareLicense(storedKey));
            Assert.True(host.Values.ContainsKey("LicenseEnterDate"));

            var next = new LicenseManager(host);
            next.RestoreLicenseFromPersistentStorage();
            Assert.Equal(storedKey, next.CurrentKey);
            Assert.Equal(VersionTypes.Freeware, next.CurrentVersion.VersionType);
            Assert.True(next.IsLicenseKeyValid);

            // A key that only an earlier version stored is taken over under the current name.
            var migrated = new HostConnector();
            migrated.PreviousValues["LicenseKey"] = storedKey;
            new LicenseManager(migrated).RestoreLicenseFromPersistentStorage();
            Assert.Equal(storedKey, migrated.Values["LicenseKey"]);
        }

        [Fact]
        public void AKeyThatCantBeVerifiedIsRefused()
        {
            var manager = new LicenseManager(new HostConnector());
            manager.RestoreLicenseFromPersistentStorage();

            Assert.Throws<InvalidKeyException>(() => manager.SetLicenseKey("ZP12E-4K7Q-2M9X-8H3D-5T6W"));
            Assert.Empty(manager.CurrentKey);
            Assert.False(manager.HasFeature(FeatureTypes.HasWorkflow));
            Assert.True(manager.IsFreeware);

            // Nor is one that a host stored.
            var host = new HostConnector();
            host.Values["LicenseKey"] = "ZP12M-4K7Q-2M9X-8H3D-5T6W";
            Assert.Throws<InvalidKeyException>(() => new LicenseManager(host).RestoreLicenseFromPersistentStorage());
        }

        [Fact]
        public void TheFreewareKeyGrantsTheFreewareEdition()
        {
            var host = new HostConnector();
            var manager = new LicenseManager(host);
            manager.CreateSetFreewareLicense();

            Assert.Equal(LicenseManager.GetFreewareLicense(), manager.CurrentKey);
            Assert.Equal("ZP12F", manager.ApplicationLicenseShortName);
            Assert.Equal("Freeware", manager.CurrentVersionName);
            Assert.True(manager.IsFreeware);
            Assert.False(manager.IsManufacturerInstallation);

            // Freeware is Express plus the watermark.
            foreach (var granted in new[] { FeatureTypes.AddWatermark, FeatureTypes.HasSpellChecker, FeatureTypes.HasRssFeeds, FeatureTypes.CanSendReceiveProject, FeatureTypes.LayoutsLevel1 })
            {
                Assert.True(manager.HasFeature(granted), granted.ToString());
            }

            foreach (var denied in new[] { FeatureTypes.HasOnlineshop, FeatureTypes.LayoutsLevel2, FeatureTypes.IsPortable, FeatureTypes.HasTemplateEditor, FeatureTypes.Manufacturer })
            {
                Assert.False(manager.HasFeature(denied), denied.ToString());
            }

            // One project folder.
            Assert.Equal(1, manager.GetFeatureValue(FeatureTypes.LimitCountProjectFolders));
            Assert.True(manager.CheckFeatureLimit(FeatureTypes.LimitCountProjectFolders));
            host.ProjectFolderCount = 1;
            var exceeded = Assert.Throws<LicensingException>(() => manager.CheckFeatureLimit(FeatureTypes.LimitCountProjectFolders));
            Assert.Equal("Project Folders", exceeded.Args.FeatureTypeUIName);
            Assert.Equal(1, exceeded.Args.LicenseLimitCount);
        }

        [Fact]
        public void OnlineActivationAndDeactivationAreRefusedByTheLicensingServer()
        {
            var manager = new LicenseManager(new HostConnector());
            manager.RestoreLicenseFromPersistentStorage();
            var freewareKey = manager.CurrentKey;

            using (var server = new LicensingService(0))
            {
                var callback = new Callback { ServiceUrl = server.ServiceUrl };

                var activation = Assert.Throws<LicenseActivationFailedException>(() => manager.ActivateLicense(callback));
                Assert.Equal(LicenseActivationFailedException.LicenseActivationFailedErrorCode.Unknown, activation.ErrorCode);
                Assert.Equal("Activation failed.", callback.Statuses[callback.Statuses.Count - 1]);
                Assert.False(manager.IsLicenseKeyActivated);

                Assert.Throws<LicenseActivationFailedException>(() => manager.DeactivateLicense(callback));
                Assert.Equal("Deactivation failed.", callback.Statuses[callback.Statuses.Count - 1]);
                Assert.Equal(freewareKey, manager.CurrentKey);
            }
        }

        [Fact]
        public void AnUnlicensedRunHasNoFeature()
        {
            // A designer host without a stored key runs unlicensed.
            var manager = new LicenseManager(new HostConnector { Kind = AppHostKind.Designer });
            manager.RestoreLicenseFromPersistentStorage();

            Assert.Equal(VersionTypes.Unlicensed, manager.CurrentVersion.VersionType);
            Assert.False(manager.IsLicenseKeyValid);
            Assert.True(manager.IsFreeware);
            Assert.False(manager.IsManufacturerInstallation);
            Assert.False(manager.HasFeature(FeatureTypes.HasTemplateEditor));
            Assert.False(manager.CheckFeatureLimit(FeatureTypes.LimitCountProjectFolders));
            Assert.Throws<LicensingException>(() => manager.CheckFeatureLimit(FeatureTypes.HasTemplateEditor, true));
        }
    }
}
