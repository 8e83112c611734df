using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace NorvoFen.RuntimeBusinessLogic.BackupAndRestore.Cloud;

/// <summary>
/// Finds the sync folders of the cloud storage clients installed for the current user.
/// </summary>
public static class CloudLocationController
{
    /// <summary>
    /// The location of the given unique name (see <see cref="CloudLocationUniqueNamesStore"/>), or null
    /// when its client's sync folder does not exist here.
    /// </summary>
    public static CloudLocation GetLocation(string uniqueName)
    {
        var userProfile = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
        string[] candidates;
        string name;

        switch (uniqueName?.ToLowerInvariant())
        {
            case CloudLocationUniqueNamesStore.Dropbox:
                name = CloudLocationNames.Dropbox;
                candidates = new[] { readDropboxPath(), Path.Combine(userProfile, "Dropbox") };
                break;
            case CloudLocationUniqueNamesStore.OneDrive:
                name = CloudLocationNames.OneDrive;
                candidates = new[] { Environment.GetEnvironmentVariable("OneDrive"), Path.Combine(userProfile, "OneDrive") };
                break;
            case CloudLocationUniqueNamesStore.GoogleDrive:
                name = CloudLocationNames.GoogleDrive;
                candidates = new[] { Path.Combine(userProfile, "Google Drive"), Path.Combine(userProfile, "My Drive") };
                break;
            case CloudLocationUniqueNamesStore.ICloudDrive:
                name = CloudLocationNames.ICloudDrive;
                candidates = new[] { Path.Combine(userProfile, "iCloudDrive") };
                break;
            case CloudLocationUniqueNamesStore.SeaFile:
                name = CloudLocationNames.SeaFile;
                candidates = new[] { Path.Combine(userProfile, "Seafile") };
                break;
            case CloudLocationUniqueNamesStore.OwnCloud:
                name = CloudLocationNames.OwnCloud;
                candidates = new[] { Path.Combine(userProfile, "ownCloud") };
                break;
            case CloudLocationUniqueNamesStore.NextCloud:
                name = CloudLocationNames.NextCloud;
                candidates = new[] { Path.Combine(userProfile, "Nextcloud") };
                break;
            default:
                return null;
        }

        var folder = candidates.FirstOrDefault(c => !string.IsNullOrEmpty(c) && Directory.Exists(c));
        return folder == null ? null : new CloudLocation(uniqueName.ToLowerInvariant(), name, new DirectoryInfo(folder));
    }

    /// <summary>
    /// The Dropbox client names its folder in "info.json" ({"personal": {"path": …}}) in the
    /// application data folders.
    /// </summary>
    private static string readDropboxPath()
    {
        foreach (var baseFolder in new[]
                 {
                     Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                     Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData)
                 })
        {
            var infoFilePath = Path.Combine(baseFolder, "Dropbox", "info.json");
            if (File.Exists(infoFilePath))
            {
                var info = JObject.Parse(File.ReadAllText(infoFilePath));
                var path = (string)(info["personal"]?["path"] ?? info["business"]?["path"]);
                if (!string.IsNullOrEmpty(path))
                {
                    return path;
                }
            }
        }

        return null;
    }
}
