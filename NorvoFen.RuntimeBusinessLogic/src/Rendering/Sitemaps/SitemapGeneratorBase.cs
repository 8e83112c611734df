using System.IO;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Layouts.Tools;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Sitemaps;

/// <summary>
/// Where the sitemap of a scope page lies and under which URL it is reached: the attributes
/// sitemap_filename (default sitemap.xml), sitemap_foldername (default the site root) and
/// sitemap_url_alias, read through the scope page's inheritance, else globally.
/// </summary>
public class SitemapGeneratorBase
{
    public SitemapGeneratorBase(WebProject project, WebPage scopePage, StoreInformation storeInformation)
    {
        Project = project;
        ScopePage = scopePage;
        // Cloned so later changes to the caller's instance do not reach this generator.
        StoreInformation = storeInformation?.Clone();
    }

    protected WebProject Project { get; }

    protected WebPage ScopePage { get; }

    protected StoreInformation StoreInformation { get; }

    /// <summary>
    /// Always the path of the Output flavor, whatever flavor is rendered.
    /// </summary>
    public FileInfo SitemapFilePath =>
        Project.PageManager.GetAbsolutePageOutputFilePath(makeSitemapPage(), Project.GetLayout(false),
            StoreInformation?.CloneAsOutputFlavor(OutputFlavor.Output) ?? new StoreInformation(OutputFlavor.Output));

    private string sitemapFileName
    {
        get
        {
            var value = IntelligentGetAttributeValue("sitemap_filename");
            return string.IsNullOrEmpty(value) ? "sitemap.xml" : value;
        }
    }

    private string sitemapFolderName
    {
        get
        {
            var value = IntelligentGetAttributeValue("sitemap_foldername");
            return string.IsNullOrEmpty(value) ? "/" : value;
        }
    }

    private WebPage makeSitemapPage()
    {
        return new WebPage(Project.PageManager)
        {
            IsTemporaryInMemoryOnly = true,
            FolderName = sitemapFolderName,
            FileName = ZspPathHelper.GetFileNameWithoutExtension(sitemapFileName),
            FileType = ZspPathHelper.GetExtension(sitemapFileName),
            ProjectFolder = ScopePage == null
                ? Project.PageManager.GetFirstProjectFolder(PageActiveMode.Active, PageVisibleMode.Visible)
                : ScopePage.ProjectFolder,
        };
    }

    public SitemapInformation GetSitemapInfo(WebPage pageFrom)
    {
        var fileUrl = getSitemapFileUrl(pageFrom);
        var alias = IntelligentGetAttributeValue("sitemap_url_alias");
        return new SitemapInformation
        {
            ScopePage = ScopePage,
            PageFrom = pageFrom,
            SitemapFileUrl = fileUrl,
            SitemapFilePath = SitemapFilePath,
            SitemapUrl = string.IsNullOrEmpty(alias) ? fileUrl : alias,
        };
    }

    private string getSitemapFileUrl(WebPage pageFrom)
    {
        if (Project.SettingsGeneral.SitemapGenerationOption == ProjectSitemapGenerationOption.DoNotGenerateSitemap)
        {
            return null;
        }

        return Project.PageManager.GetRelativeVirtualPageUrlFromTo(pageFrom, makeSitemapPage(), Project.GetLayout(false), StoreInformation);
    }

    protected string IntelligentGetAttributeValue(string name) => IntelligentGetAttributeValue(name, ScopePage);

    /// <summary>
    /// Reads through the given page's inheritance; an empty value there falls back to the scope
    /// page, and without any page to the global attribute.
    /// </summary>
    protected string IntelligentGetAttributeValue(string name, WebPage page)
    {
        if (page == null)
        {
            return ScopePage == null
                ? Project.AttributeManager.GetGlobalAttribute(name)
                : ScopePage.GetInheritedAttributeValue(name);
        }

        var value = page.GetInheritedAttributeValue(name);
        return string.IsNullOrEmpty(value) && ScopePage != null && ScopePage != page
            ? ScopePage.GetInheritedAttributeValue(name)
            : value;
    }
}
