/*
 * Serialized state of one link-check scan: scan time, generator, completion flag, result items,
 * and the age flag set when the data is restored.
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing.LinkChecking.Persisting;

public sealed class LinkCheckingPersistanceData
{
    public DateTime LastScanDate { get; set; }
    public string? LastScanGenerator { get; set; }
    public bool IsCompleted { get; set; }
    public ProgressInfo[]? LastScanResults { get; set; }
    public bool IsTooOld { get; set; }
}
