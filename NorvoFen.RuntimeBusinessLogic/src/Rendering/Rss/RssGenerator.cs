/*
 * Builds an RSS 2.0 feed for the project's articles and writes it to the feed file that
 * RssGeneratorBase locates. CreateRss and CreateRssAsync time generateRssDocument, which gathers
 * and sorts the articles, filters them and caps their count, renders each one through the
 * rendering dispatcher into an HTML item, and serializes the feed to a UTF-8 string. The caller
 * then reloads that string as an XmlDocument and writes it to disk. A null document from any early
 * exit means no file is written and null is returned. Timings go to the rendering central's
 * statistics when it exposes them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.ServiceModel.Syndication;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Logging;
using NorvoFen.LicensingV12;
using NorvoFen.LicensingV125;
using NorvoFen.RuntimeBase.App;
using NorvoFen.RuntimeBase.Configuration;
using NorvoFen.RuntimeBase.Logging;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.Common;
using NorvoFen.RuntimeBusinessLogic.Layouts.Templates.Files;
using NorvoFen.RuntimeBusinessLogic.Properties;
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Rendering.Engine;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Rendering.Supplemental;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Layouts.Tools;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Rss
{
    public partial class RssGenerator : RssGeneratorBase
    {
        #region Private fields

        /// <summary>
        /// Supplies the project, the layout-editor flag, the store information and the GUI used
        /// throughout generation and rendering, and also the optional statistics sink.
        /// </summary>
        private IRenderingCentral _renderingCentral;

        private RenderingDispatcherStatistics statistics
        {
            // Yields null when the rendering central does not implement IRenderingTelemetrySource,
            // so every timing call below uses ?. and is skipped in that case.
            get { return (_renderingCentral as IRenderingTelemetrySource)?.RenderingStatistics; }
        }

        #endregion

        /// <summary>
        /// The project comes from the central's render engine context, so that context must already
        /// be set; the StoreInformation built from outputFlavor is cloned again by the base
        /// constructor.
        /// </summary>
        public RssGenerator(IRenderingCentral renderingCentral, WebPage scopePage, OutputFlavor outputFlavor)
            : base(renderingCentral.RenderEngineContext.WebProject, scopePage, new StoreInformation(outputFlavor))
        {
            _renderingCentral = renderingCentral;
        }

        #region Private methods

        #region GenerateRss

        /// <summary>
        /// Returns the finished feed XML. It returns null when RSS is switched off, when no project
        /// or project folder is found, or when no article qualifies, and it throws for an unknown
        /// generation option.
        /// </summary>
        private string generateRssDocument()
        {
            var logger = LogCentral.Current["RSS"];
            logger.Info("RSS-Generator gestartet: ScopePage={0}, ScopePF={1}, OutputFlavor={2}",
                        ScopePage?.ID,
                        ScopePage?.ProjectFolderID,
                        OutputFlavor);
            if (
                (_renderingCentral.RenderEngineContext?.WebProject != null) &&
                (_renderingCentral.RenderEngineContext.WebProject.SettingsGeneral.RssGenerationOption ==
                 ProjectRssGenerationOption.DoNotGenerateRssFeed)
                )
            {
                logger.Info("RSS-Generator abgebrochen: Option=DoNotGenerateRssFeed.");
                return null; // do not create any rss feed
            }

            var webProjectNullable = _renderingCentral.RenderEngineContext?.WebProject;
            if (webProjectNullable == null)
            {
                return null;
            }

            var webProject = webProjectNullable;
            // Without a scope page, the first active project folder is used, preferring a visible
            // one; its Language2 and ID feed into the channel below.
            var projectFolder = ScopePage?.ProjectFolder ?? GetDefaultProjectFolder();
            if (projectFolder == null)
            {
                logger.Info("RSS-Generator abgebrochen: Kein Projektordner ermittelt.");
                return null;
            }

        var absRss = GetRssFileUrlAbsolute();
        // The feed id is ComputeStableHashCode of the absolute feed URL, so the same URL yields
        // the same id on every run; when that URL is null or empty, the project folder ID is used
        // instead.
        var stableIdSource = !string.IsNullOrEmpty(absRss) ? $"{ProducerStringHelper.ComputeStableHashCode(absRss!)}" : projectFolder.ID.ToString();
        var urnId = "urn:uuid:" + stableIdSource;
            // The channel title falls back to an empty string, the description uses
            // rss_description and then web_name_slogan, and the last-updated time is the moment of
            // generation.
            var feed = new SyndicationFeed(
                GetRssFeedName() ?? string.Empty,
                IntelligentGetAttributeValueOrAFallBackAttributeValue("rss_description", "web_name_slogan"),
                new Uri(_renderingCentral.RenderEngineContext?.WebProject?.SettingsGeneral.WwwAddress ?? string.Empty, UriKind.RelativeOrAbsolute),
                urnId,
                DateTimeOffset.UtcNow)
            {
                Language = string.IsNullOrEmpty(projectFolder.Language2) ? "de" : projectFolder.Language2,
                Copyright = new TextSyndicationContent(webProject.SettingsGeneral.Title),
                Generator =
                    $"{RuntimeBaseConfiguration.ApplicationTitle} {ProducerAssemblyInformation.ApplicationBuildVersion:3} {LicenseManager.Instance.CurrentVersionName}"
            };

            // self link
            var selfLinkUrl = GetRssFileUrlAbsolute();
            // Adds an atom:link rel=self element pointing at the feed's own absolute URL; it is
            // skipped when that URL is null.
            if (selfLinkUrl != null)
            {
                feed.ElementExtensions.Add(new XElement(
                                                "{http://www.w3.org/2005/Atom}link",
                                                new XAttribute("rel", "self"),
                                                new XAttribute("type", "application/rss+xml"),
                                                new XAttribute("href", selfLinkUrl)
                                                ));
            }

            // get articles
            var articles =
                _renderingCentral.RenderEngineContext?.WebProject?.SettingsGeneral.RssGenerationOption switch
                {
                    // Erstelle Feed aus allen Artikeln, die NICHT bewusst vom Rss-Feed ausgeschlossen wurden:
                    ProjectRssGenerationOption.GenerateRssFeedForAllItemsExceptTheMarkedArticles =>
                    new WebArticleTypedCollection(_renderingCentral.RenderEngineContext.WebProject.ArticleManager
                    .GetAllArticlesWithRssFlag(ScopePage, ArticleActiveMode.Active, false)),
                    // Erstelle Feed aus allen Artikeln, die bewusst in den Rss-Feed aufgenommen wurden:
                    ProjectRssGenerationOption.GenerateRssFeedForNoItemsExceptTheMarkedArticles =>
                    new WebArticleTypedCollection(_renderingCentral.RenderEngineContext.WebProject.ArticleManager
                    .GetAllArticlesWithRssFlag(ScopePage, ArticleActiveMode.Active, true)),
                    _ =>
                    throw new ZpRuntimeBusinessLogicException(
                    $"Invalid RSS generation option „{_renderingCentral?.RenderEngineContext?.WebProject?.SettingsGeneral.RssGenerationOption}“."),
                    };
            // The switch above throws for any value other than the two include/exclude modes;
            // DoNotGenerateRssFeed never reaches it because of the earlier return.
            logger.Info("RSS-Artikel Rohmenge: {0}", articles.Count);
            // Deterministische Sortierung: ModifyDate desc, bei gleichem Wert ID
            articles.Sort((a, b) =>
            {
                // Negating the comparison sorts newest first, and ties on ModifyDate put the
                // higher ID first. For example, two articles with the same date and IDs 3 and 7
                // come out as 7, 3, so the result does not depend on the input order.
                var cmp = -a.ModifyDate.CompareTo(b.ModifyDate);
                if (cmp != 0) return cmp;
                return -a.ID.CompareTo(b.ID);
            });

            // rss_max_items is read from the scope page or the global attributes, with 50 passed
            // to the conversion as the fallback.
            var maxItems =
                ConvertHelper.ToInt32(IntelligentGetAttributeValue("rss_max_items"), 50);

            var newArticles = new WebArticleTypedCollection();

            // Walks the sorted list and keeps suitable articles until the cap is reached. Because
            // the cap is checked after adding, a cap of zero or less still keeps the first article
            // when it qualifies.
            for (var loopCount = 0; loopCount < articles.Count; loopCount++)
            {
                // Lets the GUI stop processing at every tenth article (indexes 0, 10, 20, ...); a
                // null Gui skips the check.
                if (loopCount % 10 == 0)
                {
                    ((IProgressLogTarget)_renderingCentral.RenderEngineContext.Gui)?.CheckAsyncStopProcessing();
                }

                var article = articles[loopCount];
                if (isArticleSuitableForRss(article))
                {
                    newArticles.Add(article);
                }

                if (newArticles.Count >= maxItems)
                {
                    break;
                }
            }

            // Returning null here makes CreateRss skip writing, so a feed file already on disk is
            // not touched by this run.
            if (newArticles.Count <= 0)
            {
                logger.Info("RSS-Generator abgebrochen: Keine passenden Artikel.");
                return null; // stop
            }
            logger.Info("RSS-Artikel nach Filter: {0} (MaxItems={1})", newArticles.Count, maxItems);
            logger.Info("RSS-Feed Zielpfad: {0}", RssFilePath.FullName);
            var items = new List<SyndicationItem>();

            for (var loopCount = 0; loopCount < newArticles.Count; loopCount++)
            {
                if (loopCount % 10 == 0)
                {
                    ((IProgressLogTarget)_renderingCentral.RenderEngineContext.Gui)?.CheckAsyncStopProcessing();
                }

                var article = newArticles[loopCount];

                // The link and the content both have layout-editing and inline-editing
                // placeholders removed, passing whether the central is outside the layout editor.
                var fullUrl0 =
                    PreviewManager.RemoveInlineEditingPlaceholders(
                        LayoutPreviewManager.RemoveLayoutEditingPlaceholders(
                            !_renderingCentral.IsLayoutEditor,
                            getFullUrl(article)));

                // getFullText renders the whole article through the dispatcher, so this is the
                // costly step of each item and any rendering exception surfaces here.
                var fullText =
                    PreviewManager.RemoveInlineEditingPlaceholders(
                        LayoutPreviewManager.RemoveLayoutEditingPlaceholders(
                            !_renderingCentral.IsLayoutEditor,
                            getFullText(article)));

                // The title is the article name with HTML stripped, or the empty-title resource
                // text with the ID when that is blank. The URL serves as both link and item id,
                // PublishDate is the article's ModifyDate in UTC, and last-updated is the current
                // time.
                items.Add(new SyndicationItem(
                            checkGetNonEmptyTitle(article, article.Name.StripHtmlTags()),
                            new TextSyndicationContent(
                                fullText,
                                TextSyndicationContentKind.Html),
                            new Uri(fullUrl0 ?? string.Empty, UriKind.RelativeOrAbsolute),
                            fullUrl0, DateTimeOffset.UtcNow)
                {
                    PublishDate = article.ModifyDate.ToUniversalTime()
                });
            }

            feed.Items = items;
            // With SerializeExtensionsAsAtom false, the formatter writes plain RSS 2.0 elements
            // without its own Atom-namespace additions; the atom:link element extension added
            // above is still written.
            var rssFormatter = new Rss20FeedFormatter(feed)
            {
                SerializeExtensionsAsAtom = false
            };

            var sb1 = new StringBuilder();
            // StringWriter reports UTF-16 by default, and XmlWriter takes the declaration's
            // encoding from the TextWriter. The subclass therefore makes the declaration say
            // UTF-8, which the Encoding in the settings alone would not.
            using (var stringWriter = new MyStringWriterWithEncoding(sb1, Encoding.UTF8))
            {
                var settings = new XmlWriterSettings
                {
                    Indent = true,
                    IndentChars = "  ",
                    Encoding = Encoding.UTF8
                };

                using (var writer = XmlWriter.Create(stringWriter, settings))
                {
                    rssFormatter.WriteTo(writer);
                    writer.Flush();
                }
            }
            var result = sb1.ToString();

            return result;
        }

        /// <summary>
        /// Blank or whitespace-only titles become the RssEmptyArticleTitle resource formatted with
        /// the article ID; any other title is returned trimmed.
        /// </summary>
        private static string checkGetNonEmptyTitle(WebArticle article, string title)
        {
            if (string.IsNullOrEmpty(title) || (title.Trim().Length <= 0))
            {
                return string.Format(Resources.RssEmptyArticleTitle, article?.ID);
            }

            return title.Trim();
        }

        /// <summary>
        /// Returns null when the article has no area name or its page has no template info.
        /// Otherwise it returns the template area with the same name, or null when none matches.
        /// </summary>
        public static PageTemplateAreaInfo GetAreaInfo(WebArticle article)
        {
            if (string.IsNullOrEmpty(article?.AreaName))
            {
                return null;
            }

            var pageTemplateInfo = PageTemplateFileManager.GetPageTemplateInfo(article.Page);
            if (pageTemplateInfo == null)
            {
                return null;
            }

            var areaInfos = pageTemplateInfo.AreaInfos;
            return areaInfos?.FirstOrDefault(i => i.Name == article.AreaName);
        }

        /// <summary>
        /// An article is dropped only when its template area forbids RSS or its page's inherited
        /// rss_allow converts to false. No area, an unset rss_allow or an article without a page
        /// all count as allowed.
        /// </summary>
        private static bool isArticleSuitableForRss(WebArticle article)
        {
            var areaInfo = GetAreaInfo(article);
            if ((areaInfo == null) || areaInfo.AllowRssFeedFromArticles)
            {
                var rssAllow = article.Page?.GetInheritedAttributeValue("rss_allow");
                return string.IsNullOrEmpty(rssAllow) || (Ralvenor.VoyagerLibrary.Common.ConvertHelper.ToBoolean(rssAllow));
            }

            return false;
        }

        /// <summary>
        /// Builds the article's absolute link from two parts: the page URL relative to a temporary
        /// root page in the same project folder, and the article's anchor.
        /// </summary>
        private string getFullUrl(WebArticle article)
        {
            var layout = _renderingCentral.RenderEngineContext?.WebProject.GetLayout(false);
            var relativeVirtualUrlFromTo =
                _renderingCentral.RenderEngineContext?.WebProject.PageManager.GetRelativeVirtualPageUrlFromTo(
                    new WebPage(article?.Page?.ProjectFolder) { IsTemporaryInMemoryOnly = true, FolderName = "/", ProjectFolder = article?.Page?.ProjectFolder },
                    article?.Page,
                    layout,
                    _renderingCentral.StoreInformation);
            var anchor = RenderingHelper.MakeAnchor(article);
            // An already absolute URL is used as it is; a relative one is joined to the project's
            // address with protocol. In both cases the anchor goes at the end.
            var fullUrl0 = UrlAbsoluter.IsAbsoluteUrl(relativeVirtualUrlFromTo)
                            ? relativeVirtualUrlFromTo + anchor
                            : ZetaShortPaths.ZspPathHelper.CombineVirtual(
                                    _renderingCentral.RenderEngineContext?.WebProject?.SettingsGeneral.WwwAddressWithProtocol,
                                    relativeVirtualUrlFromTo) + anchor;

            return fullUrl0;
        }

        /// <summary>
        /// The item template comes from the page's inherited rss_article_framework, then from the
        /// generator's scope or global attribute, then from the built-in resource. Its placeholders
        /// are then filled with the rendered content, the full URL and the invariant-culture ID.
        /// </summary>
        private string getFullText(WebArticle article)
        {
            var rssArticleFramework = article?.Page?.GetInheritedAttributeValue("rss_article_framework");
            if (string.IsNullOrEmpty(rssArticleFramework))
            {
                rssArticleFramework = IntelligentGetAttributeValue("rss_article_framework");
            }

            if (string.IsNullOrEmpty(rssArticleFramework))
            {
                rssArticleFramework = Resources.SR_RssArticleFramework;
            }

            rssArticleFramework = rssArticleFramework.Replace(
                                                                "{Article.Content}",
                                                                buildArticleFullText(article));
            rssArticleFramework = rssArticleFramework.Replace(
                                                                "{Article.FullUrl}",
                                                                getFullUrl(article));
            rssArticleFramework = rssArticleFramework.Replace(
                                                                "{Article.ID}",
                                                                article?.ID.ToString(CultureInfo.InvariantCulture));
            return rssArticleFramework;
        }

        /// <summary>
        /// Renders the article body, removes editing placeholders, then turns relative URLs
        /// absolute against the feed's folder; a null article gives null.
        /// </summary>
        private string buildArticleFullText(WebArticle article)
        {
            if (article == null)
            {
                return null;
            }

            // The shared article's Name is blanked only while it renders and is put back in
            // finally, even if rendering throws. The item title built afterwards reads Name and
            // depends on this restore.
            var oldName = article.Name;
            article.Name = string.Empty;

            string text;
            try
            {
                text = renderArticle(article);
            }
            finally
            {
                article.Name = oldName;
            }

            text = PreviewManager.RemoveInlineEditingPlaceholders(
                    LayoutPreviewManager.RemoveLayoutEditingPlaceholders(
                    !_renderingCentral.IsLayoutEditor,
                    text));

            text = makeRelativeMediaUrlsAbsolute(text);

            return text;
        }

        private string makeRelativeMediaUrlsAbsolute(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }

            // The base is the absolute feed URL with the feed file name removed, which is its
            // folder: a URL ending in /news/rss-feed.xml gives one ending in /news/. When RSS is
            // off, the base is empty.
            var base0 = GetRssFileUrlAbsolute()?.Replace(RssFileName, string.Empty);
            return UrlAbsoluter.MakeUrlsAbsolute(text, base0 ?? string.Empty);
        }

        /// <summary>
        /// Builds a one-line script that asks the project for this article by ID and renders it,
        /// marked with the class name in a script comment, and runs it in the context of the
        /// article's page.
        /// </summary>
        private string renderArticle(WebArticle article)
        {
            var newText =
                $"<$= project.getArticle({article?.ID}).render() /*{nameof(RssGenerator)}*/ $>";
            return doDispatch(newText, article?.Page);
        }

        /// <summary>
        /// Text without dispatchable code is returned untouched. Otherwise a fresh RenderingContext
        /// runs it with all URLs made absolute, the elapsed time is recorded per output flavor, and
        /// the context is cleaned up even when processing throws.
        /// </summary>
        private string doDispatch(string textToProcess, WebPage page)
        {
            if (RenderingDispatcherHelper.DoesContainDispatchableCode(textToProcess) == false)
            {
                return textToProcess;
            }

            // When the central has no statistics, a throwaway instance is handed to the context
            // and the timing below is not recorded.
            var ctx = new RenderingContext
            {
                Page = page,
                FilePath = null,
                CurrentlyRenderedOutputFlavor = OutputFlavor,
                MakeAllRenderedUrlsAbsolute = true,
                Shared =
                {
                    RenderingCentral = _renderingCentral,
                    Statistics = statistics ?? new RenderingDispatcherStatistics()
                }
            };

            var dispatcher = new RenderingDispatcher(ctx);
            var sw = Stopwatch.StartNew();
            try
            {
                var changedText = dispatcher.Process(textToProcess);
                return changedText;
            }
            finally
            {
                sw.Stop();
                statistics?.RecordPageTiming(
                    $"RSS/{OutputFlavor}/Dispatch",
                    sw.Elapsed);
                ctx.Cleanup();
            }
        }

        #endregion

        #region CreateRss

        /// <summary>
        /// Generates the document and, when there is one, normalizes and writes it, returning the
        /// written file or null when nothing was generated.
        /// </summary>
        public FileInfo CreateRss()
        {
            var logger = LogCentral.Current["RSS"];
            var sw = Stopwatch.StartNew();
            string xml;
            try
            {
                xml = generateRssDocument();
            }
            finally
            {
                sw.Stop();
                // Recorded in finally, so the generation time is logged even when
                // generateRssDocument throws.
                statistics?.RecordPageTiming("RSS/Dokument erzeugen", sw.Elapsed);
            }
            if (xml == null)
            {
                logger.Info("RSS-Generator: Keine XML-Ausgabe, keine Datei. ScopePage={0}, Zielpfad={1}", ScopePage?.ID, RssFilePath.FullName);
                return null;
            }
            // use xml object because of automatic creation of the xml encoding header
            var rssXmlDoc = XmlHelper.CreateDocument();
            // Characters invalid in XML are stripped before parsing, since LoadXml rejects them;
            // the reloaded document's declaration is then set to lowercase utf-8.
            rssXmlDoc.LoadXml(xml.CleanInvalidXmlCharacters());
            if (rssXmlDoc.FirstChild.NodeType == XmlNodeType.XmlDeclaration)
            {
                ((XmlDeclaration)rssXmlDoc.FirstChild).Encoding = "utf-8"; // default: "UTF-8"
            }

            var rssFilePath = RssFilePath;
            sw.Restart();
            try
            {
                // InnerXml includes the declaration. The file encoding is detected from the XML
                // text, and whether a BOM is written follows the project's
                // WriteTextFilesWithBomIfApplicable setting.
                writeCode(rssXmlDoc.InnerXml, RssFilePath);
            }
            finally
            {
                sw.Stop();
                statistics?.RecordPageTiming("RSS/Schreiben", sw.Elapsed);
            }
            // The logged length is that of the generated string before invalid characters were
            // removed.
            logger.Info("RSS-Feed geschrieben: {0} (Länge={1})", rssFilePath.FullName, xml.Length);
            return rssFilePath;
        }

        /// <summary>
        /// Follows the same flow as CreateRss. The token is checked once up front and passed to the
        /// file write, while document generation itself runs synchronously without it.
        /// </summary>
        public async Task<FileInfo> CreateRssAsync(CancellationToken cancellationToken = default)
        {
            cancellationToken.ThrowIfCancellationRequested();
            var logger = LogCentral.Current["RSS"];
            var sw = Stopwatch.StartNew();
            string xml;
            try
            {
                xml = generateRssDocument();
            }
            finally
            {
                sw.Stop();
                statistics?.RecordPageTiming("RSS/Dokument erzeugen", sw.Elapsed);
            }
            if (xml == null)
            {
                logger.Info("RSS-Generator: Keine XML-Ausgabe, keine Datei. ScopePage={0}, Zielpfad={1}", ScopePage?.ID, RssFilePath.FullName);
                return null;
            }
            var rssXmlDoc = XmlHelper.CreateDocument();
            rssXmlDoc.LoadXml(xml.CleanInvalidXmlCharacters());
            if (rssXmlDoc.FirstChild.NodeType == XmlNodeType.XmlDeclaration)
            {
                ((XmlDeclaration)rssXmlDoc.FirstChild).Encoding = "utf-8";
            }

            var rssFilePath = RssFilePath;
            sw.Restart();
            try
            {
                await writeCodeAsync(rssXmlDoc.InnerXml, RssFilePath, cancellationToken).ConfigureAwait(false);
            }
            finally
            {
                sw.Stop();
                statistics?.RecordPageTiming("RSS/Schreiben", sw.Elapsed);
            }
            logger.Info("RSS-Feed geschrieben: {0} (Länge={1})", rssFilePath.FullName, xml.Length);
            return rssFilePath;
        }

        private void writeCode(string xml, FileInfo filePath)
        {
            UnicodeString.WriteTextFile(
                filePath,
                xml,
                UnicodeString.DetectHtmlEncoding(xml),
                _renderingCentral.RenderEngineContext.WebProject.SettingsGeneral.WriteTextFilesWithBomIfApplicable,
                UnicodeString.HtmlCharSetChange.Leave);
        }

        private System.Threading.Tasks.Task writeCodeAsync(string xml, FileInfo filePath, CancellationToken cancellationToken)
        {
            return UnicodeString.WriteTextFileAsync(
                filePath,
                xml,
                UnicodeString.DetectHtmlEncoding(xml),
                _renderingCentral.RenderEngineContext.WebProject.SettingsGeneral.WriteTextFilesWithBomIfApplicable,
                UnicodeString.HtmlCharSetChange.Leave,
                cancellationToken);
        }

        #endregion

        #endregion

        #region class MyStringWriterWithEncoding

        /// <summary>
        /// A StringWriter whose Encoding property returns the encoding given to the constructor
        /// instead of UTF-16.
        /// </summary>
        private sealed class MyStringWriterWithEncoding : StringWriter
        {
            public MyStringWriterWithEncoding(StringBuilder sb, Encoding encoding)
                : base(sb)
            {
                Encoding = encoding;
            }

            public override Encoding Encoding { get; }
        }

        #endregion
    }
}
