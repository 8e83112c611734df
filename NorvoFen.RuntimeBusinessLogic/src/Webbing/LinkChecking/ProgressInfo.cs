/*
 * One stored link-check finding: scan time, page and article IDs, descriptive texts and an
 * optional external URL.
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing.LinkChecking;

public sealed class ProgressInfo
{
    public DateTime LastScanDate { get; set; }
    public int PageID { get; set; }
    public int ArticleID { get; set; }
    public string? Name { get; set; }
    public string? Description { get; set; }
    public string? FullDescription { get; set; }
    public string? CumulatedDescription { get; set; }
    public string? ExternalUrl { get; set; }
}
