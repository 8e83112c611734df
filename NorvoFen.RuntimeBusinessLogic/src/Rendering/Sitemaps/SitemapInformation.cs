namespace NorvoFen.RuntimeBusinessLogic.Rendering.Sitemaps;

using System.IO;

/// <summary>
/// Holds where one sitemap file lives and is reached; every setter is internal, so only code in
/// this assembly fills it in.
/// </summary>
public sealed class SitemapInformation
{
    /// <summary>
    /// Gets page with this.SitemapFilePath. (Usually the sitemap file is only on this page.)
    /// </summary>
    public Webbing.Pages.WebPage ScopePage { get; internal set; }

    public Webbing.Pages.WebPage PageFrom { get; internal set; }

    public string SitemapFileUrl { get; internal set; }

    public FileInfo SitemapFilePath { get; internal set; }

    public string SitemapUrl { get; internal set; }
}

/// <summary>
/// Plain list of sitemap entries with no added behaviour.
/// </summary>
public class SitemapInformationCollection : System.Collections.Generic.List<SitemapInformation>
{

}
