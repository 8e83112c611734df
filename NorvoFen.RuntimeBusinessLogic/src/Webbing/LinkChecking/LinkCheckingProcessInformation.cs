/*
 * Options for a link check: which link kinds to check, and cached earlier results.
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing.LinkChecking;

public sealed class LinkCheckingProcessInformation
{
    public List<ProgressInfo>? CacheForLastScanResults { get; set; }

    public bool CheckInternalHyperLinks { get; set; }

    public bool CheckExternalHyperLinks { get; set; }
}
