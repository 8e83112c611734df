/*
 * Keeps usage statistics for one installation through a single lazily created shared instance,
 * reading and writing named values through PersistanceHelper. NotifyProgrammStarted must run
 * before NotifyProgrammFinished. The start call records the start time, sets the first-start flags
 * and creates an installation ID when none exists. The finish call adds the elapsed seconds,
 * raises StartCount, stores the entry assembly version and flushes the storage. The first-start
 * flags stay true until a finish call saves FirstStart as false together with the current version.
 */
using System;
using System.IO;
using System.Reflection;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Tools.Storage;
using ZetaLongPaths;

namespace NorvoFen.LegacyRuntimeBase.AppHost
{
    public class SeoReleatedStatistics
    {
        static readonly Lazy<SeoReleatedStatistics> PrivateInstance = new Lazy<SeoReleatedStatistics>(() => new SeoReleatedStatistics());

        public static SeoReleatedStatistics Instance
        {
            get { return PrivateInstance.Value; }
        }

        private SeoReleatedStatistics()
        { }

        private static string uniqueIDFilePath
        {
            get
            {
                // Looks for id.bin in the directory of the assembly holding this code, not of the
                // entry assembly.
                var exePath = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                return Path.Combine(exePath, "id.bin");
            }
        }

        public string UniqueInstallationID
        {
            get
            {
                // A non-blank id.bin wins over the persisted value and is trimmed of surrounding
                // whitespace; the setter only writes the persisted value and never the file.
                if (ZlpIOHelper.FileExists(uniqueIDFilePath))
                {
                    var tmpContent = ZlpIOHelper.ReadAllText(uniqueIDFilePath);
                    if (!string.IsNullOrWhiteSpace(tmpContent))
                    {
                        return tmpContent.Trim();
                    }
                }
                return ConvertHelper.ToString(PersistanceHelper.RestoreValue("UniqueInstallationID"));
            }
            private set { PersistanceHelper.SaveValue("UniqueInstallationID", value); }
        }

        bool _isFirstStart;
        public bool IsFirstStart { get { return _isFirstStart; } }

        bool _isFirstStartAtNewVersion;
        public bool IsFirstStartAtNewVersion { get { return _isFirstStartAtNewVersion; } }

        public int StartCount
        {
            get { return ConvertHelper.ToInt32(PersistanceHelper.RestoreValue("StartCount"), 1); }
            private set { PersistanceHelper.SaveValue("StartCount", value); }
        }

        public DateTime FirstStartDate
        {
            get { return ConvertHelper.ToDateTime(PersistanceHelper.RestoreValue("FirstStartDate")); }
        }

        public DateTime FirstStartAtNewVersionDate
        {
            get { return ConvertHelper.ToDateTime(PersistanceHelper.RestoreValue("FirstStartAtNewVersionDate")); }
        }

        public long TotalUsageSeconds
        {
            get { return ConvertHelper.ToInt64(PersistanceHelper.RestoreValue("TotalUsageSeconds")); }
            private set { PersistanceHelper.SaveValue("TotalUsageSeconds", value); }
        }

        DateTime _startedAt;

        public void NotifyProgrammStarted()
        {
            _startedAt = DateTime.Now;
            _isFirstStart = Convert.ToBoolean(PersistanceHelper.RestoreValue("FirstStart", true));
            // Writes the first start date on a first start, and also when the stored date reads as
            // DateTime.MinValue, so a missing date is filled in on a later start.
            if (_isFirstStart || FirstStartDate <= DateTime.MinValue)
                PersistanceHelper.SaveValue("FirstStartDate", DateTime.Now);
            if (string.IsNullOrEmpty(this.UniqueInstallationID))
                this.UniqueInstallationID = string.Format("M-{0}", Guid.NewGuid().ToString("N").ToUpperInvariant());
            var tmpVersionString = PersistanceHelper.RestoreValue("FirstStartAtVersion") as string;
            // Without a stored version the prior version is 0.0, so any higher entry assembly
            // version counts as new; a malformed stored string makes the Version constructor
            // throw.
            var tmpPriorVersion = string.IsNullOrEmpty(tmpVersionString) ? new Version() : new Version(tmpVersionString);
            _isFirstStartAtNewVersion = tmpPriorVersion < RuntimeBaseHost.EntryAssemblyVersion;
            if (_isFirstStartAtNewVersion || FirstStartAtNewVersionDate <= DateTime.MinValue)
                PersistanceHelper.SaveValue("FirstStartAtNewVersionDate", DateTime.Now);
        }

        public void NotifyProgrammFinished()
        {
            StartCount++;
            // Elapsed time is truncated to whole seconds, so 90.7 seconds adds 90; _startedAt is
            // set only by NotifyProgrammStarted.
            TotalUsageSeconds += (long)(DateTime.Now - _startedAt).TotalSeconds;
            PersistanceHelper.SaveValue("FirstStart", false);
            PersistanceHelper.SaveValue("FirstStartAtVersion", RuntimeBaseHost.EntryAssemblyVersion.ToString());
            var tmpStorage = PersistanceHelper.Storage;
            if (tmpStorage != null)
                tmpStorage.Flush();
        }
    }
}
