using System;
using System.IO;
using System.Linq;
using NorvoFen.CommonInterfaces;
using NorvoFen.LegacyRuntimeBase.Logging;
using NorvoFen.LegacyRuntimeBusinessLogic.BuildPublish;
using NorvoFen.LegacyRuntimeBusinessLogic.BuildPublish.Build;
using NorvoFen.LegacyRuntimeBusinessLogic.BuildPublish.Publish;
using NorvoFen.LegacyRuntimeBusinessLogic.Publishing;
using NorvoFen.LegacyRuntimeBusinessLogic.Publishing.Testing;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Rss;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Sitemaps;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.Preview;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets.Images;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Attributes;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
using ZetaLongPaths;
using Xunit;
using NorvoFen.Tests.Publishing;

namespace NorvoFen.Tests.LegacyRuntimeBusinessLogic
{
    public class LegacyBuildPublishTests
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "legacy-build-" + Guid.NewGuid().ToString("N"));

        private WebProject openProject(LegacyTestHost host, string publishingSettings = null)
        {
            var folder = LegacyTestHost.MakeProject(Path.Combine(_folder, "Test"), 194);
            if (publishingSettings != null)
                LegacyTestHost.SetSetting(folder, "publishingSettings", publishingSettings);
            var project = host.ManufactureNewWebProject(false);
            project.Events.CheckOpen.Add((sender, e) => e.Success = true);
            project.Load(new ZlpFileOrDirectoryInfo(folder));
            return project;
        }

        [Fact]
        public void FullRebuildRendersThePagesToHtmlFiles()
        {
            var host = new LegacyTestHost(Path.Combine(_folder, "host"));
            var project = openProject(host);

            var ids = project.PageManager.GetAllPageIDs(NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages.PageRetrieveActiveMode.OnlyActive, NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages.PageRetrieveDirtyMode.DirtyAndClean, new StoreInformation(OutputFlavor.OutputFlavor));
            Assert.Equal(1, ids.Count);
            Assert.Equal(1, project.SettingsTemplateLink.TemplateLinks.Length);
            Assert.True(project.SettingsTemplateLink.TemplateLinks[0].IsPrimary);
            var pg = project.PageManager.GetPageByID(ids[0], Ralvenor.VoyagerLibrary.Data.Caching.DataCacheUsage.Default);
            Assert.NotNull(pg);
            Assert.False(pg.IsProjectFolder);
            // The home page's feed, its article rendered through the template's area grid.
            project.SettingsGeneral.RssGenerationOption = ProjectRssGenerationOption.GenerateRssFeedForAllItemsExceptTheMarkedArticles;
            pg.SetAttribute("rss_filename", "feed.xml");
            pg.SetAttribute("rss_dummy_areagrid_template_name", "Main");
            // The system date macro with a quoted format, as templates write it.
            var template = Path.Combine(_folder, "Test", "templates", "default.html");
            File.WriteAllText(template, File.ReadAllText(template).Replace("</body>", "<p>#system(date,'yyyy')</p><p>#page(url_absolute,'Main')</p></body>"));
            new FullRebuildAllController(host, project, OutputFlavor.OutputFlavor).Run(_ => Ralvenor.VoyagerLibrary.Common.IO.CancelMode.None);

            var html = File.ReadAllText(Path.Combine(_folder, "Test", "Output", "index.html"));
            Assert.Contains("<title>Home</title>", html);
            Assert.Contains("<p>" + DateTime.Now.Year + "</p>", html);
            Assert.Contains("<p>/index.html</p>", html);
            Assert.Contains("Hello legacy world.", html);
            Assert.Contains("&lt;div class=\"article\"&gt;Hello legacy world.&lt;/div&gt;", File.ReadAllText(Path.Combine(_folder, "Test", "Output", "feed.xml")));
            // With all flavours, a feed's and a sitemap's link and file URL come out alike.
            var all = new StoreInformation(OutputFlavor.AllFlavors);
            var feed = new RssGeneratorBase(project, pg, all, project.SettingsTemplateLink.PrimaryTemplateLink.GetTemplateProject()).GetFeedInfo(pg);
            Assert.Equal(feed.RssFileUrl, feed.RssFeedUrl);
            var sitemap = new SitemapGeneratorBase(project, pg, all, project.SettingsTemplateLink.PrimaryTemplateLink.GetTemplateProject()).GetSitemapInfo(pg);
            Assert.Equal(sitemap.SitemapFileUrl, sitemap.SitemapUrl);
        }
    
        /// <summary>
        /// In a feed, a link to a page through another template of the project becomes an absolute URL in that
        /// template's output folder, as its relative link is.
        /// </summary>
        [Fact]
        public void AFeedsLinkThroughAnotherTemplateKeepsThatTemplatesOutputFolder()
        {
            var host = new LegacyTestHost(Path.Combine(_folder, "host"));
            var project = openProject(host);
            var folder = Path.Combine(_folder, "Test");
            // A second template, a copy of the first, whose pages go to the output's "mobile" folder.
            var mobile = Path.Combine(folder, "Mobile");
            Directory.CreateDirectory(Path.Combine(mobile, "templates"));
            Directory.CreateDirectory(Path.Combine(mobile, "_media"));
            File.Copy(Path.Combine(folder, "Template.zptpl"), Path.Combine(mobile, "Template.zptpl"));
            File.Copy(Path.Combine(folder, "templates", "default.html"), Path.Combine(mobile, "templates", "default.html"));
            File.Copy(Path.Combine(folder, "_media", "site.css"), Path.Combine(mobile, "_media", "site.css"));
            project.SettingsTemplateLink.AddTemplateLink(new NorvoFen.LegacyRuntimeBusinessLogic.TemplateWebbingConnection.WebSettingsTemplateLink(project)
                { SymbolicName = "Mobile", RawTemplateFolder = "../Mobile", RawOutputBaseFolder = "mobile" });
            project.SettingsTemplateLink.Store();
            var article = project.PageItemManager.GetAllArticles(NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Common.PageItemRetrieveActiveMode.ActiveAndInactive).Single();
            article.Page.ObjectID = "home";
            article.Page.Store(StoreInformation.All);
            // The stored object ID carries the project folder's prefix.
            article.Values["Text"] = "<a href=\"oid://Mobile.page/" + article.Page.ObjectID + "\">Mobile</a>";
            article.Store(StoreInformation.All);
            project.SettingsGeneral.RssGenerationOption = ProjectRssGenerationOption.GenerateRssFeedForAllItemsExceptTheMarkedArticles;
            article.Page.SetAttribute("rss_filename", "feed.xml");
            article.Page.SetAttribute("rss_dummy_areagrid_template_name", "Main");
            new FullRebuildAllController(host, project, OutputFlavor.OutputFlavor).Run(_ => Ralvenor.VoyagerLibrary.Common.IO.CancelMode.None);

            // The page's own link is relative; the feed's is absolute, both into the "mobile" folder.
            Assert.Contains("<a href=\"mobile/index.html\">Mobile</a>", File.ReadAllText(Path.Combine(folder, "Output", "index.html")));
            Assert.Contains("&lt;a href=\"/mobile/index.html\"&gt;Mobile", File.ReadAllText(Path.Combine(folder, "Output", "feed.xml")));
        }

        /// <summary>
        /// The layout editor's template preview through the older render engine.
        /// </summary>
        [Fact]
        public void TemplatePreviewRendersAPageThroughTheLayoutIntoItsPreviewFolder()
        {
            var host = new LegacyTestHost(Path.Combine(_folder, "host"));
            var project = openProject(host);
            var folder = Path.Combine(_folder, "Test");
            // A layout in the project's own layouts folder: the project's template with another page
            // template, which shows two layout items (a default value and a formula).
            var layoutFolder = Path.Combine(folder, "Layouts", "Blue");
            Directory.CreateDirectory(Path.Combine(layoutFolder, "templates"));
            Directory.CreateDirectory(Path.Combine(layoutFolder, "meta"));
            Directory.CreateDirectory(Path.Combine(layoutFolder, "_media"));
            File.Copy(Path.Combine(folder, "Template.zptpl"), Path.Combine(layoutFolder, "Template.zptpl"));
            File.Copy(Path.Combine(folder, "_media", "site.css"), Path.Combine(layoutFolder, "_media", "site.css"));
            File.WriteAllText(Path.Combine(layoutFolder, "templates", "default.html"),
                "<html><head><title>#page(title)</title></head><body class=\"blue\"><h1 style=\"color: #text(color)\">#text(headline)</h1>" +
                "<zp:grid type=\"area\">Main<zp:param name=\"grid-template\" value=\"Main\" /><zp:param name=\"area-name\" value=\"Standard\" /></zp:grid></body></html>");
            File.WriteAllText(Path.Combine(layoutFolder, "meta", "configuration.xml"),
                "<layout id=\"1\" name=\"Blue\"><categories><category name=\"Texts\"><group name=\"Head\">" +
                "<item uniqueID=\"headline\" name=\"Headline\" editorType=\"zeta.text\" defaultValue=\"Blue headline\" />" +
                "<item uniqueID=\"color\" name=\"Color\" editorType=\"zeta.colorselection\" formula=\"#336699\" /></group></category></categories></layout>");
            var layout = host.LayoutManager.GetLayoutByFolderName("Blue", project.SettingsGeneral.LocalLayoutsFolder);

            // The page selected in the main window: Home.
            var generator = new LayoutEditorPreviewGeneratorAccurate(host, project, 2);
            generator.Initialize(layout);
            generator.CreatePreview(_ => Ralvenor.VoyagerLibrary.Common.IO.CancelMode.None);

            Assert.Equal(Path.Combine(layoutFolder, "preview", "index.html"), generator.PreviewFilePath.FullName);
            var html = File.ReadAllText(generator.PreviewFilePath.FullName);
            Assert.Contains("<body class=\"blue\"><h1 style=\"color: #336699\">Blue headline</h1>", html);
            Assert.Contains("Hello legacy world.", html);
            Assert.True(File.Exists(Path.Combine(layoutFolder, "preview", "_media", "site.css")));
            generator.Uninitialize();
            // The preview works on a clone: the project's own output folder stays as it was.
            Assert.Equal(Path.Combine(folder, "Output"), project.SettingsOutput.GetOutputBaseFolder().FullName);
            Assert.False(File.Exists(Path.Combine(folder, "Output", "index.html")));
        }

        [Fact]
        public void PublishingWithTheFileEngineCopiesTheRenderedPagesToTheServerFolder()
        {
            var serverFolder = Directory.CreateDirectory(Path.Combine(_folder, "Server")).FullName;
            var host = new LegacyTestHost(Path.Combine(_folder, "host"));
            var project = openProject(host, "<settings><server id=\"1\" isPrimary=\"true\" visualName=\"Local\" folder=\"" + serverFolder + "\" name=\"local\" publishingProtocolType=\"3\" /></settings>");
            new FullRebuildAllController(host, project, OutputFlavor.OutputFlavor).Run(_ => Ralvenor.VoyagerLibrary.Common.IO.CancelMode.None);

            var parameters = new PublishParameterInfo(project, new StoreInformation(OutputFlavor.OutputFlavor));
            parameters.AutoConfigureForRepublish(ListFillMode.FillLists);
            using (var manager = new PublishEngineManager(host, project, new SilentRenderGui(), null))
            {
                manager.Process(parameters);
            }

            Assert.Contains("Hello legacy world.", File.ReadAllText(Path.Combine(serverFolder, "index.html")));
        }

        /// <summary>
        /// Against the FTP server that .ci/run starts on 127.0.0.1 (the Publishing tests' settings).
        /// </summary>
        [Fact]
        public void ConnectionTestLogsInToTheFtpServerAndNamesARefusedLogin()
        {
            var host = new LegacyTestHost(Path.Combine(_folder, "host"));
            var project = openProject(host, "<settings><server id=\"1\" isPrimary=\"true\" visualName=\"FTP\" name=\"127.0.0.1\" port=\"" +
                ServerEngineTests.FtpPort + "\" username=\"" + ServerEngineTests.User + "\" publishingProtocolType=\"0\" /></settings>");
            var server = project.SettingsPublishing.PrimaryPublishingServer;

            server.Password = ServerEngineTests.Password;
            var test = new ConnectionTestController(host, server, new SimpleWwwAddressHolder(string.Empty), null);
            test.Test(null, true);
            Assert.Null(test.FailedError);

            server.Password = "wrong";
            test = new ConnectionTestController(host, server, new SimpleWwwAddressHolder(string.Empty), null);
            test.Test(null, true);
            Assert.NotNull(test.FailedError);
        }

        /// <summary>
        /// An image with an output name prefix whose content copy has no name yet, as after a content import.
        /// </summary>
        [Fact]
        public void AContentCopyWithoutANameTakesTheWorkingCopysNameAfterThePrefix()
        {
            var project = openProject(new LegacyTestHost(Path.Combine(_folder, "host")));
            var image = new WebImageAsset(project) { VisualOutputFileNamePrefix = "shop-" };
            image.SetFileName(ImageFileVersion.WorkingCopy, "logo.png");
            image.SetVisualOutputFileName(ImageFileVersion.WorkingCopy, "logo-large.png");
            Directory.CreateDirectory(project.SettingsGeneral.MediaWorkingCopyImagesFolder.FullName);
            using (var logo = new System.Drawing.Bitmap(4, 4)) logo.Save(image.GetFilePath(ImageFileVersion.WorkingCopy), System.Drawing.Imaging.ImageFormat.Png);

            WebImageAssetFileVersionController.CreateContentCopy(image, project.SettingsTemplateLink.PrimaryTemplateLink.GetTemplateProject(), 100, new StoreInformation(OutputFlavor.OutputFlavor));

            Assert.True(File.Exists(Path.Combine(_folder, "Test", "Output", "media", "images", "shop-logo-large.png")));
        }

        // As the PHP check reads the version a Debian or Ubuntu server reports.
        [Fact]
        public void PhpVersionWithADistributionSuffixKeepsItsLastPart()
        {
            Assert.Equal(new Version(5, 3, 1), new PhpServerCapabilities { PhpServerVersion = "5.3.1-9~lucid0" }.NumericPhpServerVersion);
        }

        private sealed class SilentRenderGui : IRenderGui
        {
            public int PageCount { set { } }
            public void IncPage() { }
            public IProgressLogTargetUser User { get; set; }
            public void CheckAsyncStopProcessing() { }
            public void SetProgressText(string text) { }
            public void SetCompleteProgressText(string text) { }
            public void Log(string text) { }
            public void LogError(string text) { }
            public void LogWarning(string text) { }
            public void Log(LogLevel level, string text) { }
            public void LogError(LogLevel level, string text) { }
            public void LogWarning(LogLevel level, string text) { }
            public void WriteLogToFile() { }
            public bool AutoBreak { set { } }
            public string GetPrevLogMessage(LogLevel level = LogLevel.Normal) => null;
        }
    }
}
