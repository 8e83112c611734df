/*
 * Builds the robots.txt text for a web project and writes it to the output path worked out by the
 * base class. The text is a generator header line, a blank line, any additional lines kept by
 * RobotsTxtController, and, when sitemaps are enabled, a "User-agent: *" block with one "Sitemap:"
 * line per sitemap. Sitemap URLs are turned into absolute URLs against the project's WWW address.
 * CreateRobotsTxt is the entry point and returns null without writing anything when robots.txt
 * generation is turned off.
 */
using System.Text;
using Ralvenor.VoyagerLibrary.Common;
using ZetaLongPaths;
using NorvoFen.LegacyRuntimeBase.Sys;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Sitemaps;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Core.Entities;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects.Import;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Rendering.RobotsTxt
{
  public class RobotsTxtGenerator : RobotsTxtGeneratorBase
  {
    public RobotsTxtGenerator(
      IRuntimeBusinessLogicHost host,
      WebProject webProject,
      WebPage scopePage,
      StoreInformation storeInformation,
      TemplateProject templateProject)
      : base(webProject, scopePage, storeInformation, templateProject)
    {
      _host = host;
    }

    /// <summary>
    /// Returns null when the project setting turns generation off; CreateRobotsTxt relies on that
    /// null to skip writing.
    /// </summary>
    private string generateRobotsTxtDocument()
    {
      if (!WebProject.SettingsGeneral.WantGenerateRobotsTxt)
      {
        return null;
      }

      StringBuilder resultBuilder = new StringBuilder();

      resultBuilder.AppendLine(WebProjectImportResources.RobotsTxtGenerator_generateRobotsTxtDocument_GeneratorInfo);
      resultBuilder.AppendLine();

      string additionalRobotsTxtLines = new RobotsTxtController(WebProject).AdditionalLines;
      if (!string.IsNullOrEmpty(additionalRobotsTxtLines))
      {
        resultBuilder.AppendLine(additionalRobotsTxtLines);
        resultBuilder.AppendLine();
      }

      if (WebProject.SettingsGeneral.SitemapGenerationOption != ProjectSitemapGenerationOption.DoNotGenerateSitemap)
      {
        // Without a scope page, sitemaps are gathered for a temporary in-memory page at the root
        // folder "/".
        WebPage scopePage = ScopePage ?? new WebPage(WebProject.PageManager) {IsTemporaryInMemoryOnly = true, FolderName = "/", ProjectFolder = null};
        SitemapController sitemapController = new SitemapController(WebProject);
        var allInfos = sitemapController.GetAllInfos(scopePage, StoreInformation);

        resultBuilder.AppendLine("User-agent: *");
        foreach (var sitemapInformation in allInfos)
        {
          // Inline-editing placeholders are removed from the sitemap URL before it is resolved and
          // again from the resolved full URL.
          var sitemapFullQualifiedUrl = PreviewManager.RemoveInlineEditingPlaceholders(getFullUrl(PreviewManager.RemoveInlineEditingPlaceholders(sitemapInformation.SitemapUrl, false)), false);
          resultBuilder.AppendLine(string.Format("Sitemap: {0}", sitemapFullQualifiedUrl));
        }
        resultBuilder.AppendLine();
      }

      return resultBuilder.ToString();
    }

    /// <summary>
    /// Splits the relative URL into folder, file name and extension, builds a temporary page from
    /// them, and asks the page manager for the URL from a temporary root page to it. An absolute
    /// result is returned unchanged; otherwise it is appended to the project's WWW address with
    /// protocol.
    /// </summary>
    private string getFullUrl(string relativeInputUrl)
    {
      var relativeVirtualPageUrl = WebProject.PageManager.GetRelativeVirtualPageUrlFromTo(new WebPage(WebProject.PageManager) { IsTemporaryInMemoryOnly = true, FolderName = "/", ProjectFolder = null },
        new WebPage(WebProject.PageManager)
        {
          IsTemporaryInMemoryOnly = true,
          FolderName = ZlpPathHelper.GetDriveOrShareAndDirectory(relativeInputUrl),
          FileName = ZlpPathHelper.GetFileNameWithoutExtension(relativeInputUrl),
          FileType = ZlpPathHelper.GetExtension(relativeInputUrl),
          ProjectFolder = null
        },
        templateFrom: TemplateProject,
        templateTo: TemplateProject,
        storeInformation: StoreInformation);

      if (UrlAbsoluter.IsAbsoluteUrl(relativeVirtualPageUrl))
      {
        return relativeVirtualPageUrl;
      }

      var result = ZlpPathHelper.CombineVirtual(WebProject.SettingsGeneral.WwwAddressWithProtocol, relativeVirtualPageUrl);
      return result;
    }

    public ZlpFileInfo CreateRobotsTxt()
    {
      string robotsTxt = generateRobotsTxtDocument();
      if (robotsTxt == null)
      {
        return null;
      }

      // The path is read from RobotsTxtFilePath, which works it out again on each read.
      var filePath = RobotsTxtFilePath;
      writeCode(robotsTxt, RobotsTxtFilePath);
      return filePath;
    }

    private void writeCode(string xml, ZlpFileInfo filePath)
    {
      // The encoding is detected from the text itself, and whether a BOM is written comes from the
      // host setting.
      UnicodeString.WriteTextFile(filePath, xml, UnicodeString.DetectHtmlEncoding(xml), _host.WriteTextFilesWithBomIfApplicable, UnicodeString.HtmlCharSetChange.Change);
    }

    #region Private

    private readonly IRuntimeBusinessLogicHost _host;

    #endregion
  }
}
