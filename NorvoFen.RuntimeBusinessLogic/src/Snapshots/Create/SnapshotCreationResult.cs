/*
 * Result of CreateSnapshot; it has no members and carries no data.
 */
namespace NorvoFen.RuntimeBusinessLogic.Snapshots.Create
{
    public sealed class SnapshotCreationResult
    {
    }
}
