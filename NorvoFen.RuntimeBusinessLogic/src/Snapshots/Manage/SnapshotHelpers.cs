/*
 * Finds snapshot storage. GetSnapshotsBaseFolderPath gives the snapshots folder under the
 * project's base folder, and GetSnapshotInFolder returns the first *.zpsnapshot.zip archive in one
 * snapshot folder, or null when none exists.
 */
using System.IO;
using System.Linq;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Snapshots.Manage
{
    public static class SnapshotHelpers
    {
        public static DirectoryInfo GetSnapshotsBaseFolderPath(this WebProject project)
        {
            return project.BaseFolderPath.CombineDirectory("snapshots");
        }

        public static FileInfo GetSnapshotInFolder(DirectoryInfo snapshotFolderPath)
        {
            var file = snapshotFolderPath.SafeGetFiles("*.zpsnapshot.zip").FirstOrDefault();

            if (file != null && file.Exists)
            {
                return file;
            }

            return null;
        }
    }
}
