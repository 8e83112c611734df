/*
 * Builds robots.txt content from project settings and writes it as UTF-8 to RobotsTxtFilePath.
 * generateRobotsTxtDocument returns null when robots.txt generation is disabled. Otherwise it
 * builds a header line, then the controller's additional lines, then, unless sitemaps are switched
 * off, a "User-agent: *" line and one Sitemap line per sitemap info. Each sitemap URL has its
 * editing placeholders stripped and is made absolute through getFullUrl. CreateRobotsTxt and
 * CreateRobotsTxtAsync write that text and return the file, or return null without writing when
 * nothing was generated.
 */
using System.Text;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.Layouts.Core;
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Rendering.Sitemaps;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Import;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.RobotsTxt;

public sealed class RobotsTxtGenerator : RobotsTxtGeneratorBase
{
    private readonly IRenderingCentral bas;

    public RobotsTxtGenerator(IRenderingCentral central, WebProject project, WebPage scopePage, StoreInformation storeInformation, Layout layout) : base(project, scopePage, storeInformation, layout)
    {
        bas = central;
    }

    private string? generateRobotsTxtDocument()
    {
        if (Project.SettingsGeneral.WantGenerateRobotsTxt)
        {
            var stringBuilder = new StringBuilder();
            // The empty default makes a missing global attribute fall back to the built-in header
            // resource.
            var ownGenerator = Project.AttributeManager.GetGlobalAttribute("alternative_robots_generator", string.Empty);

            stringBuilder.AppendLine(string.IsNullOrEmpty(ownGenerator) ? WebProjectImportResources.RobotsTxtGenerator : ownGenerator);
            stringBuilder.AppendLine();
            var controller = new RobotsTxtController(Project);
            var additionalLines = controller.AdditionalLines;
            // The additional lines and their trailing blank line are written only when the setting
            // is non-empty.
            if (!String.IsNullOrEmpty(additionalLines))
            {
                stringBuilder.AppendLine(additionalLines);
                stringBuilder.AppendLine();
            }

            if (Project.SettingsGeneral.SitemapGenerationOption != ProjectSitemapGenerationOption.DoNotGenerateSitemap)
            {
                // Without a ScopePage, a temporary in-memory page at folder "/" with no project
                // folder is used as the scope for collecting sitemap infos.
                var scopePage = ScopePage ?? new WebPage(Project.PageManager) { IsTemporaryInMemoryOnly = true, FolderName = "/", ProjectFolder = null };
                SitemapController sitemapController = new(Project);
                var infos = sitemapController.GetAllInfos(scopePage, StoreInformation);

                stringBuilder.AppendLine("User-agent: *");
                foreach (var info in infos)
                {
                    // Placeholders are stripped both from the relative URL and again from the
                    // absolute one, since getFullUrl may return a URL that still contains them;
                    // the flag passed is the negation of IsLayoutEditor.
                    var relUrl = LayoutPreviewManager.RemoveLayoutEditingPlaceholders(!bas.IsLayoutEditor, info.SitemapUrl);
                    relUrl = PreviewManager.RemoveInlineEditingPlaceholders(relUrl);
                    var fullUrl = getFullUrl(relUrl);
                    var fullUrl2 = LayoutPreviewManager.RemoveLayoutEditingPlaceholders(!bas.IsLayoutEditor, fullUrl);
                    var fullUrl3 = PreviewManager.RemoveInlineEditingPlaceholders(fullUrl2);

                    stringBuilder.AppendLine($"Sitemap: {fullUrl3}");
                }
                stringBuilder.AppendLine();
            }

            var content = stringBuilder.ToString();
            return content;
        }

        return null;
    }

    private string getFullUrl(string relativeInputUrl)
    {
        // Two temporary pages are built, the root "/" and one made from the input's directory,
        // file name without extension and extension; the page manager then gives the URL from the
        // first to the second.
        var page1 = new WebPage(Project.PageManager) { IsTemporaryInMemoryOnly = true, FolderName = "/", ProjectFolder = null };
        var page2 = new WebPage(Project.PageManager) { IsTemporaryInMemoryOnly = true, FolderName = ZspPathHelper.GetDriveOrShareAndDirectory(relativeInputUrl), FileName = ZspPathHelper.GetFileNameWithoutExtension(relativeInputUrl), FileType = ZspPathHelper.GetExtension(relativeInputUrl), ProjectFolder = null };
        string? neededPath = Project.PageManager.GetRelativeVirtualPageUrlFromTo(page1, page2, Layout, StoreInformation, false);
        // An already absolute result is returned as it is; a relative one is joined to the
        // project's WWW address with protocol.
        if (UrlAbsoluter.IsAbsoluteUrl(neededPath))
        {
            return neededPath;
        }
        else
        {
            return ZspPathHelper.CombineVirtual(Project.SettingsGeneral.WwwAddressWithProtocol, neededPath);
        }
    }

    public FileInfo? CreateRobotsTxt()
    {
        var existingXml = generateRobotsTxtDocument();
        if (existingXml is null)
        {
            return null;
        }

        var myFilePath = RobotsTxtFilePath;
        writeCode(existingXml, RobotsTxtFilePath);
        return myFilePath;
    }

    public async Task<FileInfo?> CreateRobotsTxtAsync(CancellationToken cancellationToken = default)
    {
        // Cancellation is checked once before generation; after that the token only reaches the
        // asynchronous write.
        cancellationToken.ThrowIfCancellationRequested();

        var existingXml = generateRobotsTxtDocument();
        if (existingXml is null)
        {
            return null;
        }

        var filePath = RobotsTxtFilePath;
        await writeCodeAsync(existingXml, RobotsTxtFilePath, cancellationToken).ConfigureAwait(false);
        return filePath;
    }

    private static void writeCode(string xml, FileInfo filePath)
    {
        UnicodeString.WriteTextFile(filePath, xml, Encoding.UTF8, false, UnicodeString.HtmlCharSetChange.Leave);
    }

    private static Task writeCodeAsync(string xml, FileInfo filePath, CancellationToken cancellationToken)
    {
        return UnicodeString.WriteTextFileAsync(filePath, xml, Encoding.UTF8, false, UnicodeString.HtmlCharSetChange.Leave, cancellationToken);
    }
}
