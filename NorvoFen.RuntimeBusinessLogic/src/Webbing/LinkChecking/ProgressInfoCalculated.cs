/*
 * The display form of a ProgressInfo. It adds a combined description and flags for whether the
 * article or page is active and whether the article's area appears in the page template.
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing.LinkChecking;

public sealed class ProgressInfoCalculated
{
    public DateTime LastScanDate { get; set; }
    public int PageID { get; set; }
    public int ArticleID { get; set; }
    public string? Name { get; set; }
    public string? Description { get; set; }
    public string? FullDescription { get; set; }
    public string? FullDescriptionIntelligent { get; set; }
    public string? ExternalUrl { get; set; }
    public bool IsActive { get; set; }
    public bool IsInvisibleArea { get; set; }
}
