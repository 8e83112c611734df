/*
 * Presents a project's backup options as typed properties over its dynamic settings store, under
 * keys prefixed "CreateBackup.". The class holds no state of its own. Every getter converts the
 * stored value with a default, and every setter writes and flushes at once, so separate instances
 * for the same project see the same values. ShouldCreateScheduledBackupNow combines the enable
 * flag, a global force switch, the last backup date and the frequency into the due decision that
 * ProjectBackupController acts on.
 */
using System;
using System.IO;
using System.Linq;
using ZetaShortPaths;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Tools.Storage;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.BackupAndRestore.Backup;

public sealed class ProjectBackupSettings
{
    private WebProject project;
    private IBackupEnvironment backupEnvironment;

    public ProjectBackupSettings(WebProject project, IBackupEnvironment backupEnvironment)
    {
        this.project = project;
        this.backupEnvironment = backupEnvironment;
    }

    /// <summary>
    /// The project setting wins. When it is absent, the global persisted "scheduledBackups.enable"
    /// value decides, and true is used when neither supplies a value.
    /// </summary>
    public bool WantScheduledBackup
    {
        get => ConvertHelper.ToBoolean(
                this.project.SettingsDynamic["CreateBackup.WantScheduledBackup"],
                ConvertHelper.ToBoolean(PersistanceHelper.RestoreValue("scheduledBackups.enable"), true)
            );
        set
        {
            this.project.SettingsDynamic["CreateBackup.WantScheduledBackup"] = value;
            // Each setter flushes on its own, so assigning several properties costs one flush
            // apiece.
            this.project.SettingsDynamic.Flush();
        }
    }

    public bool ScheduledBackupIncludeMedia
    {
        get => ConvertHelper.ToBoolean(this.project.SettingsDynamic["CreateBackup.ScheduledBackupIncludeMedia"], true);
        set
        {
            this.project.SettingsDynamic["CreateBackup.ScheduledBackupIncludeMedia"] = value;
            this.project.SettingsDynamic.Flush();
        }
    }

    public bool ScheduledBackupIncludeTemplates
    {
        get => ConvertHelper.ToBoolean(this.project.SettingsDynamic["CreateBackup.ScheduledBackupIncludeTemplates"], true);
        set
        {
            this.project.SettingsDynamic["CreateBackup.ScheduledBackupIncludeTemplates"] = value;
            this.project.SettingsDynamic.Flush();
        }
    }

    public bool ScheduledBackupDownloadOnlineData
    {
        get => ConvertHelper.ToBoolean(this.project.SettingsDynamic["CreateBackup.ScheduledBackupDownloadOnlineData"], true);
        set
        {
            this.project.SettingsDynamic["CreateBackup.ScheduledBackupDownloadOnlineData"] = value;
            this.project.SettingsDynamic.Flush();
        }
    }

    public bool ScheduledBackupIncludeOutputFolder
    {
        get => ConvertHelper.ToBoolean(this.project.SettingsDynamic["CreateBackup.ScheduledBackupIncludeOutputFolder"], false);
        set
        {
            this.project.SettingsDynamic["CreateBackup.ScheduledBackupIncludeOutputFolder"] = value;
            this.project.SettingsDynamic.Flush();
        }
    }

    public bool WantRegularDestination
    {
        get => ConvertHelper.ToBoolean(this.project.SettingsDynamic["CreateBackup.WantRegularDestination"], true);        
        set
        {
            this.project.SettingsDynamic["CreateBackup.WantRegularDestination"] = value;
            this.project.SettingsDynamic.Flush();
        }
    }

    /// <summary>
    /// The path is stored relative to the global backup folder and resolved back against it on
    /// read. With no stored value, the backup folder itself is used. The result passes through
    /// CheckCreate on every read.
    /// </summary>
    public DirectoryInfo DestinationFolderPath
    {
        get => new DirectoryInfo(ZspPathHelper.GetAbsolutePath(ConvertHelper.ToString(
                this.project.SettingsDynamic["CreateBackup.DestinationFolderPath"], 
                this.backupEnvironment.FolderStorageManager.BackupFolder?.FullName), 
                this.backupEnvironment.FolderStorageManager.BackupFolder?.FullName) ?? string.Empty)
                .CheckCreate();
        set
        {
            // Inverse of the getter: the path is saved in relative form, and a null result is
            // saved as an empty string.
            this.project.SettingsDynamic["CreateBackup.DestinationFolderPath"] =
                ZspPathHelper.GetRelativePath(this.backupEnvironment.FolderStorageManager.BackupFolder?.FullName, value?.FullName)
                ?? string.Empty;
            this.project.SettingsDynamic.Flush();
        }
    }

    public bool PublishToFtp
    {
        get => ConvertHelper.ToBoolean(this.project.SettingsDynamic["CreateBackup.PublishToFtp"], true);
        set
        {
            this.project.SettingsDynamic["CreateBackup.PublishToFtp"] = value;
            this.project.SettingsDynamic.Flush();
        }
    }

    public bool BackupCurrentLayoutFolder
    {
        get => ConvertHelper.ToBoolean(this.project.SettingsDynamic["CreateBackup.BackupCurrentLayoutFolder"], true);
        set
        {
            this.project.SettingsDynamic["CreateBackup.BackupCurrentLayoutFolder"] = value;
            this.project.SettingsDynamic.Flush();
        }
    }

    /// <summary>
    /// Also the fallback for ScheduledBackupFrequencyDays when nothing is stored.
    /// </summary>
    public const int DefaultScheduledBackupFrequencyDays = 7;

    public int ScheduledBackupFrequencyDays
    {
        get => ConvertHelper.ToInt32(this.project.SettingsDynamic["CreateBackup.ScheduledBackupFrequencyDays"], DefaultScheduledBackupFrequencyDays);
        set
        {
            this.project.SettingsDynamic["CreateBackup.ScheduledBackupFrequencyDays"] = value;
            this.project.SettingsDynamic.Flush();
        }
    }

    public bool ScheduledBackupDeleteOldBackups
    {
        get => ConvertHelper.ToBoolean(this.project.SettingsDynamic["CreateBackup.ScheduledBackupDeleteOldBackups"], true);
        set
        {
            this.project.SettingsDynamic["CreateBackup.ScheduledBackupDeleteOldBackups"] = value;
            this.project.SettingsDynamic.Flush();
        }
    }

    /// <summary>
    /// Set to true by every write to CloudLocationUniqueNames, including a null one.
    /// </summary>
    private bool didEverSetCloudLocations
    {
        get => ConvertHelper.ToBoolean(this.project.SettingsDynamic["CreateBackup.didEverSetCloudLocations"], false);
        set
        {
            this.project.SettingsDynamic["CreateBackup.didEverSetCloudLocations"] = value;
            this.project.SettingsDynamic.Flush();
        }
    }

    public string[] CloudLocationUniqueNames
    {
        // Stored as one semicolon-joined string. Empty segments are dropped on read, so a missing
        // value or ";;" gives an empty array, and "a;;b" gives two names.
        get => (ConvertHelper.ToString(this.project.SettingsDynamic["CreateBackup.CloudLocations"]) ?? string.Empty)
            .Split([";"], StringSplitOptions.RemoveEmptyEntries).ToList().ToArray();
        set
        {
            didEverSetCloudLocations = true;
            // Null stores null and an empty array stores an empty string; both read back as an
            // empty array.
            this.project.SettingsDynamic["CreateBackup.CloudLocations"] = value == null ? null : string.Join(";", value);
            this.project.SettingsDynamic.Flush();
        }
    }

    public DateTime LastScheduledBackupDate
    {
        // Only this class can read it, through ShouldCreateScheduledBackupNow;
        // ProjectBackupController.MarkScheduledBackupCreated writes it.
        private get => ConvertHelper.ToDateTime(this.project.SettingsDynamic["CreateBackup.LastScheduledBackupDate"]);
        set
        {
            this.project.SettingsDynamic["CreateBackup.LastScheduledBackupDate"] = value;
            this.project.SettingsDynamic.Flush();
        }
    }

    /// <summary>
    /// Example: a last backup on day D with a 7-day frequency makes this true from D + 7 days
    /// onward. The global "forceCreateScheduledBackupNow" switch skips the date check but not the
    /// WantScheduledBackup flag.
    /// </summary>
    public bool ShouldCreateScheduledBackupNow
    {
        get
        {
            if (WantScheduledBackup)
            {
                if (ConvertHelper.ToBoolean(PersistanceHelper.RestoreValue("forceCreateScheduledBackupNow")))
                {
                    return true;
                }

                return LastScheduledBackupDate.AddDays(ScheduledBackupFrequencyDays) <= DateTime.Now;
            }

            return false;
        }
    }
}
