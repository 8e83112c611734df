// Stand-in for the maker's ZetaHtmlImporterLibrary (written from its callers): reads a folder of HTML pages with
// HtmlAgilityPack: each page's title, description, articles (its article elements, else its body without the menu),
// the local pages, images and files that it links, and the menu of the start page.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using HtmlAgilityPack;
using ZetaHtmlImporterLibrary.Parser;
using ZetaHtmlImporterLibrary.Results;
using ZetaHtmlSpider.Downloader;

namespace ZetaHtmlImporterLibrary.Main
{
    public class Htmlmporter
    {
        private static readonly string[] ImageExtensions = { ".png", ".jpg", ".jpeg", ".gif", ".bmp", ".ico", ".svg", ".webp" };
        private static readonly string[] StartPageNames = { "index.html", "index.htm", "default.html", "default.htm" };

        private readonly HtmlImportConfiguration _configuration;
        private readonly Dictionary<string, ImportedPage> _pages = new Dictionary<string, ImportedPage>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, ImportedResource> _resources = new Dictionary<string, ImportedResource>(StringComparer.OrdinalIgnoreCase);

        public Htmlmporter(HtmlImportConfiguration configuration)
        {
            _configuration = configuration;
        }

        public event EventHandler<ImportEventArgs> UnhandledException;
        public event EventHandler<ImportEventArgs> ParsingPage;
        public event EventHandler<ImportEventArgs> ProcessingResource;
        public event EventHandler<ImportEventArgs> ImportedPage;

        /// <summary>
        /// A page that cannot be read is reported through UnhandledException and imported without content.
        /// </summary>
        public HtmlImportResult Import()
        {
            var baseFolder = Path.GetFullPath(_configuration.SourceFolderPath).TrimEnd(Path.DirectorySeparatorChar);
            var files = Directory.GetFiles(baseFolder, "*.htm*", SearchOption.AllDirectories)
                .Where(f => f.EndsWith(".html", StringComparison.OrdinalIgnoreCase) || f.EndsWith(".htm", StringComparison.OrdinalIgnoreCase))
                .OrderBy(f => f, StringComparer.OrdinalIgnoreCase).ToList();
            var rootFiles = files.Where(f => string.Equals(Path.GetDirectoryName(f), baseFolder, StringComparison.OrdinalIgnoreCase)).ToList();
            var startFile = rootFiles.FirstOrDefault(f => StartPageNames.Contains(Path.GetFileName(f), StringComparer.OrdinalIgnoreCase)) ?? rootFiles.FirstOrDefault();

            var result = new HtmlImportResult();
            foreach (var file in files) _pages[file] = new ImportedPage(file);
            result.AllPages.AddRange(_pages.Values);
            result.RootPages.AddRange(rootFiles.OrderBy(f => f == startFile ? 0 : 1).Select(f => _pages[f]));

            foreach (var page in result.AllPages)
            {
                ParsingPage?.Invoke(this, new ImportEventArgs { FilePath = page.FilePath });
                try
                {
                    var menu = parsePage(page, result);
                    if (page.FilePath == startFile) result.Menu = menu;
                }
                catch (Exception x) when (x is IOException || x is UnauthorizedAccessException || x is ArgumentException || x is UriFormatException)
                {
                    UnhandledException?.Invoke(this, new ImportEventArgs { FilePath = page.FilePath, Error = x });
                }
                ImportedPage?.Invoke(this, new ImportEventArgs { FilePath = page.FilePath });
            }

            result.AllResources.AddRange(_resources.Values);
            return result;
        }

        /// <summary>
        /// Fills the page and returns its menu.
        /// </summary>
        private Menu parsePage(ImportedPage page, HtmlImportResult result)
        {
            var document = new HtmlDocument();
            document.Load(page.FilePath);
            var root = document.DocumentNode;

            page.Title = text(root.SelectSingleNode("//title")) ?? Path.GetFileNameWithoutExtension(page.FilePath);
            page.Description = root.SelectSingleNode("//meta[@name='description']")?.GetAttributeValue("content", null);
            page.IsDummy = root.SelectSingleNode("//meta[@http-equiv='refresh' or @http-equiv='Refresh']") != null;

            // Every link of the page: the pages it names learn the URL, the images and files become its resources.
            foreach (var node in links(root))
            {
                if (resolve(page, node) is ImportedResource resource && !page.Resources.Contains(resource))
                {
                    ProcessingResource?.Invoke(this, new ImportEventArgs { FilePath = resource.FilePath });
                    page.Resources.Add(resource);
                }
            }

            var menuNode = root.SelectSingleNode("//nav") ??
                           root.SelectSingleNode("//*[self::ul or self::div][contains(@id,'menu') or contains(@id,'nav') or contains(@class,'menu') or contains(@class,'nav')]");
            var menu = new Menu();
            if (menuNode != null)
            {
                var list = menuNode.Name == "ul" ? menuNode : menuNode.SelectSingleNode(".//ul");
                if (list != null) readMenuItems(page, list, menu.RootItems, menu);
                else foreach (var anchor in menuNode.SelectNodes(".//a[@href]") ?? Enumerable.Empty<HtmlNode>()) menu.RootItems.Add(menuItem(page, anchor, menu));
                menuNode.Remove();
            }

            var body = root.SelectSingleNode("//body") ?? root;
            foreach (var content in body.SelectNodes(".//article")?.ToList() ?? new List<HtmlNode> { body })
            {
                var article = new ImportedArticle
                {
                    Heading = text(content.SelectSingleNode(".//h1|.//h2|.//h3")) ?? page.Title,
                    HtmlContent = content.InnerHtml.Trim()
                };
                foreach (var node in links(content))
                {
                    switch (resolve(page, node))
                    {
                        case ImportedPage linkedPage when !article.LinkedPages.Contains(linkedPage):
                            article.LinkedPages.Add(linkedPage);
                            break;
                        case ImportedResource resource when resource.Type == ImportedResource.ResourceType.Image && !article.LinkedRessources.Contains(resource):
                            article.LinkedRessources.Add(resource);
                            break;
                        case ImportedResource resource when resource.Type == ImportedResource.ResourceType.Other && !article.LinkedOthers.Contains(resource):
                            article.LinkedOthers.Add(resource);
                            break;
                    }
                }
                page.Articles.Add(article);
                result.AllArticles.Add(article);
            }

            return menu;
        }

        private void readMenuItems(ImportedPage page, HtmlNode list, List<MenuItem> items, Menu menu)
        {
            foreach (var entry in list.Elements("li"))
            {
                var anchor = entry.Element("a") ?? entry.SelectSingleNode(".//a[@href]");
                if (anchor == null) continue;

                var item = menuItem(page, anchor, menu);
                items.Add(item);
                var subList = entry.SelectSingleNode(".//ul");
                if (subList != null) readMenuItems(page, subList, item.ChildItems, menu);
            }
        }

        private static MenuItem menuItem(ImportedPage page, HtmlNode anchor, Menu menu)
        {
            var item = new MenuItem();
            item.Info.LinkName = text(anchor);
            var url = anchor.GetAttributeValue("href", string.Empty);
            if (Uri.TryCreate(page.Uri.AbsoluteUri, HtmlEntity.DeEntitize(url), out var uri)) item.Info.Url = new UriResourceInformation(url, uri);
            menu.AllItems.Add(item);
            return item;
        }

        /// <summary>
        /// The page or resource of the import that a link names (its URL noted there), else null: outside
        /// addresses, anchors, scripts and missing files.
        /// </summary>
        private ImportedResourceBase resolve(ImportedPage page, HtmlNode node)
        {
            var url = node.GetAttributeValue(node.Name == "img" ? "src" : "href", null);
            if (string.IsNullOrEmpty(url) || url.StartsWith("#") || !Uri.TryCreate(page.Uri.AbsoluteUri, HtmlEntity.DeEntitize(url), out var uri) || !uri.IsFile) return null;

            var filePath = Path.GetFullPath(uri.LocalPath);
            var information = new UriResourceInformation(url, uri);
            if (_pages.TryGetValue(filePath, out var linkedPage))
            {
                linkedPage.AddVirtualUri(information);
                return linkedPage;
            }
            if (!File.Exists(filePath)) return null;

            if (!_resources.TryGetValue(filePath, out var resource))
            {
                var isImage = node.Name == "img" || ImageExtensions.Contains(Path.GetExtension(filePath).ToLowerInvariant());
                _resources[filePath] = resource = new ImportedResource(filePath, isImage ? ImportedResource.ResourceType.Image : ImportedResource.ResourceType.Other);
            }
            resource.AddVirtualUri(information);
            return resource;
        }

        private static IEnumerable<HtmlNode> links(HtmlNode node) =>
            node.SelectNodes(".//a[@href]|.//img[@src]|.//link[@href]") ?? Enumerable.Empty<HtmlNode>();

        private static string text(HtmlNode node)
        {
            var value = node == null ? null : HtmlEntity.DeEntitize(node.InnerText).Trim();
            return string.IsNullOrEmpty(value) ? null : value;
        }
    }
}
