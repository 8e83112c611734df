/*
 * Result of a snapshot restore: the restored project's folder and whether it wants a rebuild.
 */
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Snapshots.Restore
{
    public sealed class SnapshotRestoreResult
    {
        public ZspFileOrDirectoryInfo RestoredProjectPath { get; set; }
        public bool WantRebuild { get; set; }
    }
}
