/*
 * Lowercase, space-free keys for the same services as CloudLocationNames; for example GoogleDrive
 * is "googledrive" here and "Google Drive" there.
 */
namespace NorvoFen.RuntimeBusinessLogic.BackupAndRestore.Cloud;

public static class CloudLocationUniqueNamesStore
{
    public const string Dropbox = "dropbox";

    public const string OneDrive = "onedrive";

    public const string GoogleDrive = "googledrive";

    public const string ICloudDrive = "iclouddrive";

    public const string SeaFile = "seafile";

    public const string OwnCloud = "owncloud";

    public const string NextCloud = "nextcloud";
}
