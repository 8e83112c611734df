using System;
using System.IO;
using System.Linq;
using NorvoFen.RuntimeBase.Data;
using NorvoFen.RuntimeBase.Sys;
using Ralvenor.VoyagerLibrary.Tools.Storage;
using Xunit;

namespace NorvoFen.Tests.RuntimeBase
{
    public class DiagnosticsAndCleanupTests
    {
        private readonly string _folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;

        [Fact]
        public void LicenseDiagnosticLogWritesOneTabSeparatedLineAnEventWithoutValuesAndPurgesOldLogs()
        {
            var old = Path.Combine(_folder, "license-old.log");
            File.WriteAllText(old, "x");
            File.SetLastWriteTimeUtc(old, DateTime.UtcNow.AddDays(-20));
            var settings = Path.Combine(_folder, "settings.xml");
            File.WriteAllText(settings, "<settings />");

            var log = new LicenseDiagnosticLog(_folder);
            log.StorageSnapshot("before-load", "global", settings);
            log.StorageSnapshot("before-load", "user", Path.Combine(_folder, "missing.xml"));
            log.ValueAccess("read", "user", "LicenseKey", "ABCD-SECRET", storageAvailable: true);
            log.Failure("storage-load-failed", "user", new IOException("locked\r\nsecond line"), retryCount: 2);
            log.State("startup", hasVersion: true, isFreeware: false, keyPresent: true);

            Assert.False(File.Exists(old));
            var lines = File.ReadAllLines(Directory.GetFiles(_folder, "license-*.log").Single());
            Assert.Equal(5, lines.Length);
            Assert.All(lines, line => Assert.Contains("\tsession=", line));
            Assert.Contains("event=storage-snapshot\tstage=before-load\tscope=global\tpath=" + settings + "\tstate=present\tbytes=12\t", lines[0]);
            Assert.Contains("state=missing", lines[1]);
            Assert.Contains("field=LicenseKey\tstorage=available\tvalue=present\t", lines[2]);
            Assert.DoesNotContain(lines, line => line.Contains("SECRET") || line.Contains("locked"));
            Assert.Contains("retry=2\tdecision=null\texception=System.IO.IOException\t", lines[3]);
            Assert.Contains("hasVersion=true\tisFreeware=false\tkeyPresent=true\t", lines[4]);
        }

        [Fact]
        public void ExitRefreshRereadsValidSettingsFilesAndRefusesBrokenOnes()
        {
            var globalPath = Path.Combine(_folder, "global.xml");
            var userPath = Path.Combine(_folder, "user.xml");
            File.WriteAllText(globalPath, "<settings><setting name=\"licenseKey\">old</setting></settings>");
            File.WriteAllText(userPath, "<settings />");
            var global = new PersistentXmlFilePairStorage { FilePath = globalPath, AsyncStore = true };
            var user = new PersistentXmlFilePairStorage { FilePath = userPath };
            Assert.Equal("old", global.RetrieveValue("licenseKey"));

            // Another instance of the program wrote the shared file meanwhile.
            File.WriteAllText(globalPath, "<settings><setting name=\"licenseKey\">new</setting></settings>");
            Assert.True(SharedSettingsExitRefresh.TryRefresh(global, null));
            Assert.Equal("new", global.RetrieveValue("licenseKey"));
            Assert.False(global.AsyncStore);

            File.WriteAllText(userPath, "<settings><setting name=\"x\">");
            Assert.False(SharedSettingsExitRefresh.TryRefresh(global, user));
            File.Delete(globalPath);
            Assert.False(SharedSettingsExitRefresh.TryRefresh(global, user));
        }

        [Fact]
        public void ApacheArtifactsOlderThanTheMaximumAgeAreRemovedAndARenamedMutexFolderIsQuarantined()
        {
            var now = DateTime.Now;
            var pids = Directory.CreateDirectory(Path.Combine(_folder, "pid"));
            var mutexes = Directory.CreateDirectory(Path.Combine(_folder, "Mutex"));
            string file(string path, double hoursAgo)
            {
                File.WriteAllText(path, "1234");
                File.SetLastWriteTime(path, now.AddHours(-hoursAgo));
                return path;
            }
            var oldPid = file(Path.Combine(pids.FullName, "httpd.pid"), 5);
            var newPid = file(Path.Combine(pids.FullName, "worker.pid"), 1);
            var other = file(Path.Combine(pids.FullName, "httpd.conf"), 5);
            var expired = Directory.CreateDirectory(Path.Combine(mutexes.FullName, "a"));
            File.SetAttributes(file(Path.Combine(expired.FullName, "lock"), 3), FileAttributes.ReadOnly);
            var active = Directory.CreateDirectory(Path.Combine(mutexes.FullName, "b"));
            file(Path.Combine(active.FullName, "lock"), 0.5);
            var empty = Directory.CreateDirectory(Path.Combine(mutexes.FullName, "c"));

            ApacheProcessArtifactCleaner.Cleanup(pids, mutexes, TimeSpan.FromHours(2), now);

            Assert.False(File.Exists(oldPid));
            Assert.True(File.Exists(newPid));
            Assert.True(File.Exists(other));
            Assert.False(expired.Exists || Directory.Exists(expired.FullName));
            Assert.False(Directory.Exists(empty.FullName));
            Assert.True(Directory.Exists(active.FullName));

            Directory.CreateDirectory(Path.Combine(mutexes.FullName, "b.deleted"));
            ApacheProcessArtifactCleaner.Cleanup(null, mutexes, TimeSpan.FromHours(2), now);

            Assert.Empty(Directory.GetFileSystemEntries(mutexes.FullName));
            var quarantined = Directory.GetDirectories(_folder, "Mutex.quarantined.*").Single();
            Assert.True(File.Exists(Path.Combine(quarantined, "b", "lock")));
        }
    }
}
