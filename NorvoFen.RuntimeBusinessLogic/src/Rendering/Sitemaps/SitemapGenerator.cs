using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.Layouts.Tools;
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using Ralvenor.VoyagerLibrary.Common;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Sitemaps;

/// <summary>
/// Writes the sitemap (sitemaps.org 0.9) of a scope page: its active pages that carry the sitemap
/// flag and allow it (sitemap_allow), newest first, at most sitemap_max_items (default 50,000).
/// </summary>
public sealed class SitemapGenerator : SitemapGeneratorBase
{
    private readonly IRenderingCentral _central;

    public SitemapGenerator(IRenderingCentral central, WebPage scopePage, OutputFlavor outputFlavor)
        : base(central.RenderEngineContext.WebProject, scopePage, new StoreInformation(outputFlavor))
    {
        _central = central;
    }

    /// <summary>
    /// Null when sitemaps are switched off or no page belongs in it; then no file is written.
    /// </summary>
    private string generateSitemapDocument()
    {
        if (Project.SettingsGeneral.SitemapGenerationOption == ProjectSitemapGenerationOption.DoNotGenerateSitemap)
        {
            return null;
        }

        var limit = ConvertHelper.ToInt32(IntelligentGetAttributeValue("sitemap_max_items"), 50000);
        var pages = Project.PageManager.GetAllPagesWithSitemapFlag(ScopePage, PageActiveMode.Active, false)
            .Where(isPageSuitableForSitemap)
            .OrderByDescending(p => p.ModifyDate)
            .Take(limit)
            .ToList();
        if (pages.Count == 0)
        {
            return null;
        }

        var sb = new StringBuilder();
        using (var writer = XmlWriter.Create(sb, new XmlWriterSettings { Indent = true, Encoding = Encoding.UTF8 }))
        {
            writer.WriteStartDocument();
            writer.WriteStartElement("urlset", "http://www.sitemaps.org/schemas/sitemap/0.9");
            foreach (var page in pages)
            {
                _central.RenderEngineContext.Gui?.CheckAsyncStopProcessing();
                var changefreq = IntelligentGetAttributeValue("sitemap_changefreq", page);
                var priority = IntelligentGetAttributeValue("sitemap_priority", page);

                writer.WriteStartElement("url");
                writer.WriteElementString("loc", PreviewManager.RemoveInlineEditingPlaceholders(getFullUrl(page)));
                writer.WriteElementString("lastmod", page.ModifyDate.ToString("yyyy-MM-dd"));
                writer.WriteElementString("changefreq", string.IsNullOrEmpty(changefreq) ? "weekly" : changefreq);
                writer.WriteElementString("priority", string.IsNullOrEmpty(priority) ? "0.5" : priority);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
            writer.WriteEndDocument();
        }
        // The StringBuilder holds UTF-16; the declaration names the encoding the file is written in.
        return sb.ToString().Replace("encoding=\"utf-16\"", "encoding=\"utf-8\"");
    }

    /// <summary>
    /// The web address combined with the page's URL relative to the site root (object links followed), so a
    /// project without a web address gets relative URLs; an absolute target stays as it is.
    /// </summary>
    private string getFullUrl(WebPage page)
    {
        var rootPage = new WebPage(page.ProjectFolder) { IsTemporaryInMemoryOnly = true, FolderName = "/", ProjectFolder = page.ProjectFolder };
        var url = Project.PageManager.GetRelativeVirtualPageUrlFromTo(rootPage, page, Project.GetLayout(false), StoreInformation, true);
        return UrlAbsoluter.IsAbsoluteUrl(url) ? url : ZspPathHelper.CombineVirtual(Project.SettingsGeneral.WwwAddressWithProtocol, url);
    }

    private static bool isPageSuitableForSitemap(WebPage page)
    {
        var value = page.GetInheritedAttributeValue("sitemap_allow");
        return string.IsNullOrEmpty(value) || ConvertHelper.ToBoolean(value);
    }

    public FileInfo CreateSitemap()
    {
        var xml = generateSitemapDocument();
        if (xml == null)
        {
            return null;
        }

        var filePath = SitemapFilePath;
        UnicodeString.WriteTextFile(filePath, xml, Encoding.UTF8, false, UnicodeString.HtmlCharSetChange.Leave);
        return filePath;
    }

    public async Task<FileInfo> CreateSitemapAsync(CancellationToken cancellationToken = default)
    {
        cancellationToken.ThrowIfCancellationRequested();
        var xml = generateSitemapDocument();
        if (xml == null)
        {
            return null;
        }

        var filePath = SitemapFilePath;
        await UnicodeString.WriteTextFileAsync(filePath, xml, Encoding.UTF8, false, UnicodeString.HtmlCharSetChange.Leave, cancellationToken).ConfigureAwait(false);
        return filePath;
    }
}
