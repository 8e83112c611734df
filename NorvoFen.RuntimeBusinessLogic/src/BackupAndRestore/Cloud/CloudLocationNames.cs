/*
 * Display spellings of cloud storage services, with spaces and mixed case; internal, unlike the
 * public lowercase keys in CloudLocationUniqueNamesStore.
 */
namespace NorvoFen.RuntimeBusinessLogic.BackupAndRestore.Cloud;

internal static class CloudLocationNames
{
    public const string Dropbox = "Dropbox";

    public const string OneDrive = "OneDrive";

    public const string GoogleDrive = "Google Drive";

    public const string ICloudDrive = "iCloud Drive";

    public const string SeaFile = "Seafile";

    public const string OwnCloud = "ownCloud";

    public const string NextCloud = "Nextcloud";
}
