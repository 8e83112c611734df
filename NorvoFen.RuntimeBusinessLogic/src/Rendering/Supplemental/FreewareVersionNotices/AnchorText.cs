/*
 * Holds one anchor's text, target URL, a count, and a nofollow flag that defaults to true.
 */
namespace NorvoFen.RuntimeBusinessLogic.Rendering.Supplemental.FreewareVersionNotices;

public sealed class AnchorText
{
    public string? Text { get; set; }

    public bool NoFollow { get; set; } = true;

    public int Count { get; set; }

    public string? Url { get; set; }
}
