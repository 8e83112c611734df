/*
 * Keeps per-installation usage statistics in a lazily created singleton, backed by
 * PersistanceHelper key/value storage and two marker files next to the executing assembly.
 * NotifyProgrammStarted records the start time, the first-start dates and a generated installation
 * ID. NotifyProgrammFinished must run after it, because it derives the session length from
 * _startedAt, then raises the start count, stores the current version and flushes storage.
 * Published sites are counted as a set of URL hashes, so the count rises only for new URLs.
 */
using System;
using System.Reflection;
using System.Linq;
using System.IO;
using System.Security.Cryptography;
using System.Text;


using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Tools;
using Ralvenor.VoyagerLibrary.Tools.Storage;
using NorvoFen.RuntimeBase.App;
using ZetaShortPaths;

namespace NorvoFen.RuntimeApp.AppHost;


public class SeoReleatedStatistics
{
    /// <summary>
    /// The constructor is private, so Instance is the only way to reach the object.
    /// </summary>
    private static readonly Lazy<SeoReleatedStatistics> PrivateInstance = new(() => new SeoReleatedStatistics());

    /// <summary>
    /// Created once per process on first read: 32 hex digits without dashes.
    /// </summary>
    private static readonly Lazy<string> StaticSessionID = new(() => Guid.NewGuid().ToString("N"));
    private bool? _isNewlyInstalled;
    private DateTime _startedAt;

    public static SeoReleatedStatistics Instance => PrivateInstance.Value;

    private SeoReleatedStatistics()
    {
    }

    public bool IsNewlyInstalled
    {
        get
        {
            // The file check runs once per instance, so deleting installed.bin later does not
            // change the cached answer.
            if (_isNewlyInstalled == null)
            {
                var result = ZspSafeFileOperations.SafeFileExists(newlyInstalledFilePath);
                _isNewlyInstalled = result;
            }

            return _isNewlyInstalled.GetValueOrDefault();
        }
    }

    private static string uniqueIDFilePath
    {
        get
        {
            // If the assembly location has no directory, the path falls back to the relative
            // "id.bin".
            return Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) ?? string.Empty, "id.bin");
        }
    }

    private static string newlyInstalledFilePath
    {
        get
        {
            return Path.Combine(
                Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) ?? string.Empty,
                "installed.bin");
        }
    }


    public static string UniqueInstallationID
    {
        get
        {
            // A non-blank id.bin takes precedence over the stored value and is returned trimmed.
            if (File.Exists(uniqueIDFilePath))
            {
                var oldvalue = File.ReadAllText(uniqueIDFilePath);
                if (!string.IsNullOrWhiteSpace(oldvalue))
                {
                    return oldvalue.Trim();
                }
            }
            return ConvertHelper.ToString(PersistanceHelper.RestoreValue("UniqueInstallationID"));
        }
        // This writes only to storage, so an existing id.bin still overrides a generated ID when
        // read back.
        private set => PersistanceHelper.SaveValue("UniqueInstallationID", value);
    }

    public static string SessionID => StaticSessionID.Value;

    public bool IsFirstStart { get; private set; }

    public bool IsFirstStartAtNewVersion { get; private set; }

    public int StartCount
    {
        get => PersistanceHelper.RestoreValue("StartCount").ToInt32(1);
        private set => PersistanceHelper.SaveValue("StartCount", value);
    }

    public DateTime FirstStartDate => PersistanceHelper.RestoreValue("FirstStartDate").ToDateTime();

    public DateTime FirstStartAtNewVersionDate =>
        PersistanceHelper.RestoreValue("FirstStartAtNewVersionDate").ToDateTime();


    public long TotalUsageSeconds
    {
        get => ConvertHelper.ToInt64(PersistanceHelper.RestoreValue("TotalUsageSeconds"));

        private set => PersistanceHelper.SaveValue("TotalUsageSeconds", value);
    }

    public DateTime DateLastInstalledContentUpdate
    {
        get => PersistanceHelper.RestoreValue("DateLastInstalledContentUpdate").ToDateTime();
        set => PersistanceHelper.SaveValue("DateLastInstalledContentUpdate", value);
    }


    /// <summary>
    /// Integer division: 125 total seconds over 2 starts gives 62.
    /// </summary>
    public long AverageUsageSeconds => TotalUsageSeconds / StartCount;

    public int DifferentCreatedWebsitesCount => DifferentPublishedWebsiteHashes.Length;

    public int DifferentPublishedWebsitesCount => DifferentPublishedWebsiteHashes.Length;

    private string[] DifferentPublishedWebsiteHashes
    {
        get =>
            (PersistanceHelper.RestoreValue("DifferentPublishedWebsiteHashes") as string ?? string.Empty).Split(';', StringSplitOptions.RemoveEmptyEntries);
        set => PersistanceHelper.SaveValue("DifferentPublishedWebsiteHashes", string.Join(";", value));
    }

    public void NotifyWebsitePublished(string publicUrl)
    {
        if (string.IsNullOrEmpty(publicUrl))
            return;
        // Uppercase SHA-256 hex of the UTF-8 URL, so the same URL always maps to the same entry.
        var hash = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(publicUrl)));
        // The set drops duplicates, so publishing a URL again leaves the count unchanged.
        var oldValues = DifferentPublishedWebsiteHashes.ToHashSet();
        oldValues.Add(hash);
        DifferentPublishedWebsiteHashes = oldValues.ToArray();
    }


    public void NotifyProgrammStarted()
    {
        // Read by NotifyProgrammFinished to measure this session.
        _startedAt = DateTime.Now;
        // Defaults to true and is set to false only in NotifyProgrammFinished, so a run that never
        // finishes still counts as a first start.
        IsFirstStart = Convert.ToBoolean(PersistanceHelper.RestoreValue("FirstStart", true));
        if (IsFirstStart || FirstStartDate <= DateTime.MinValue)
        {
            PersistanceHelper.SaveValue("FirstStartDate", DateTime.Now);
        }

        if (string.IsNullOrEmpty(UniqueInstallationID))
        {
            UniqueInstallationID = "M-" + Guid.NewGuid().ToString("N").ToUpperInvariant();
        }

        var firstStartAtVersion = PersistanceHelper.RestoreValue("FirstStartAtVersion") as string;
        // A missing stored version becomes 0.0, which is lower than any real version, so the start
        // counts as new.
        var firstStartVersion = string.IsNullOrEmpty(firstStartAtVersion) ? new Version() : new Version(firstStartAtVersion);
        // For example, stored "1.2" against a running 1.3 gives true.
        IsFirstStartAtNewVersion = firstStartVersion < ProducerAssemblyInformation.EntryAssemblyVersion;
        if (IsFirstStartAtNewVersion || FirstStartAtNewVersionDate <= DateTime.MinValue)
        {
            PersistanceHelper.SaveValue("FirstStartAtNewVersionDate", DateTime.Now);
        }
    }

    public void NotifyProgrammFinished()
    {
        StartCount++;
        // Fractional seconds are truncated by the cast.
        TotalUsageSeconds += (long)(DateTime.Now - _startedAt).TotalSeconds;
        PersistanceHelper.SaveValue("FirstStart", false);
        PersistanceHelper.SaveValue("FirstStartAtVersion", ProducerAssemblyInformation.EntryAssemblyVersion.ToString());
        PersistanceHelper.Storage?.Flush();
        // Removing the marker makes IsNewlyInstalled false on later runs.
        ZspSafeFileOperations.SafeDeleteFile(newlyInstalledFilePath);
    }
}
