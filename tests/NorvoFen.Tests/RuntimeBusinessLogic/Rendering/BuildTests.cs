using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using NorvoFen.LicensingV125;
using NorvoFen.RuntimeBusinessLogic.BuildPublish.Build;
using NorvoFen.RuntimeBusinessLogic.Layouts.Tools;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Rendering.Rss;
using NorvoFen.RuntimeBusinessLogic.Webbing.FaviconsEtAl;
using NorvoFen.RuntimeBusinessLogic.Webbing.Misc;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.Tests.RuntimeBusinessLogic.TestProject;
using Xunit;

namespace NorvoFen.Tests.RuntimeBusinessLogic.Rendering
{
    /// <summary>
    /// The build controllers on the test project: every page (full rebuild) or one page to HTML files.
    /// </summary>
    public class BuildTests
    {
        /// <summary>
        /// Every page through the layout's page template and its scripts, the layout's stylesheet where the pages link it and its bundles, the sitemap, robots.txt, the RSS feed of the
        /// page that names one (its article's content in each item), the file asset that the pages link, the favicons from the imported source image, and the fingerprint page; the run is
        /// unlicensed: the pages carry the freeware notice and the fingerprint page the freeware key's hash.
        /// </summary>
        [Fact]
        public void FullRebuildWritesEveryPageWithSitemapRobotsRssFaviconsAndFingerprint()
        {
            using var web = RenderTestProject.Create();
            var project = web.Project;
            project.SettingsGeneral.WantGenerateRobotsTxt = true;
            project.SettingsGeneral.RssGenerationOption = ProjectRssGenerationOption.GenerateRssFeedForAllItemsExceptTheMarkedArticles;
            var home = PageNamed(project, "Home");
            project.AttributeManager.SetPageAttributeIfModified(home, "rss_filename", "feed.xml");
            // The article in the layout's widget "TestBox", whose item template is its content in the feed.
            var welcome = project.ArticleManager.GetArticles(home).Single();
            welcome.StyleName = "TestBox";
            welcome.ItemTemplateName = "default";
            welcome.Store(StoreInformation.All);
            var source = Path.Combine(web.FolderPath, "icon-source.png");
            using (var bitmap = new Bitmap(64, 64)) bitmap.Save(source, ImageFormat.Png);
            new FaviconsEtAlHelper(project).ImportSourceImage(source);
            // A link to the file asset in every page.
            File.AppendAllText(Path.Combine(project.GetLayout().PageTemplatesFolderPath.FullName, "default.html"),
                $"<a href=\"{WebHelper.BuildObjectIDString(project.AssetManager.GetAllFileAssets().Single())}\">Read me</a>");

            new FullRebuildAllController(RenderTestProject.ContextOf(project), OutputFlavor.Output).Run(RenderTestProject.GoOn());

            var output = RenderTestProject.OutputFolderPath(project);
            var team = File.ReadAllText(Path.Combine(output, "team.html"));
            Assert.Contains("<h1>Team</h1>", team);
            var creatorText = (string)project.SettingsDynamic["zp_creator_link"];
            Assert.StartsWith("<a href=", creatorText);
            Assert.Contains(creatorText, team);
            Assert.Contains("href=\"assets/site.css\"", team);
            Assert.True(File.Exists(Path.Combine(output, "assets", "site.css")));
            Assert.True(File.Exists(Path.Combine(output, "assets", "bundle.css")));
            Assert.True(File.Exists(Path.Combine(output, "assets", "bundle.js")));
            Assert.True(File.Exists(Path.Combine(output, "index.html")));
            Assert.True(File.Exists(Path.Combine(output, "about.html")));
            Assert.Contains("https://www.example.com/about.html", File.ReadAllText(Path.Combine(output, "sitemap.xml")));
            Assert.True(File.Exists(Path.Combine(output, "robots.txt")));
            var feed = File.ReadAllText(Path.Combine(output, "feed.xml"));
            Assert.Contains("<title>Welcome</title>", feed);
            Assert.Contains("&lt;p&gt;Fresh bread daily.&lt;/p&gt;", feed);
            var file = Path.GetFileName(Assert.Single(Directory.GetFiles(Path.Combine(output, "media", "files"), "readme*.txt")));
            Assert.Contains($"<a href=\"media/files/{file}\">Read me</a>", team);
            Assert.True(File.Exists(Path.Combine(output, "favicon.ico")));
            Assert.Equal("Freeware", LicenseManager.Instance.CurrentVersionName);
            Assert.Contains($"name=\"license\" content=\"{LicenseManager.Instance.LicenseKeyHash}\"", File.ReadAllText(Path.Combine(output, "assets", "index.html")));
        }

        /// <summary>
        /// A project whose web address was never set builds in full: its sitemap names the pages by their URLs relative to
        /// the site, and robots.txt is written after it, its header line a comment.
        /// </summary>
        [Fact]
        public void FullRebuildWithoutWebAddressWritesRelativeSitemapAndRobotsTxt()
        {
            using var web = TestWebProject.Create();
            web.Project.SettingsGeneral.WantGenerateRobotsTxt = true;
            new FullRebuildAllController(RenderTestProject.ContextOf(web.Project), OutputFlavor.Output).Run(RenderTestProject.GoOn());

            var output = RenderTestProject.OutputFolderPath(web.Project);
            Assert.Contains("<loc>about.html</loc>", File.ReadAllText(Path.Combine(output, "sitemap.xml")));
            Assert.StartsWith("#", File.ReadAllText(Path.Combine(output, "robots.txt")));
        }

        internal static WebPage PageNamed(WebProject project, string name) =>
            project.PageManager.GetAllPagesFlat(null).Single(p => p.Name == name);

        internal static void BuildPage(WebProject project, WebPage page) =>
            new SinglePageBuildController(RenderTestProject.ContextOf(project), page.ID).RunAsync(RenderTestProject.GoOn()).GetAwaiter().GetResult();

        [Fact]
        public void SinglePageBuildWritesOnlyThatPage()
        {
            using var web = RenderTestProject.Create();
            BuildPage(web.Project, PageNamed(web.Project, "About"));

            var output = RenderTestProject.OutputFolderPath(web.Project);
            Assert.Contains("<h1>About</h1>", File.ReadAllText(Path.Combine(output, "about.html")));
            Assert.False(File.Exists(Path.Combine(output, "index.html")));
            Assert.False(File.Exists(Path.Combine(output, "team.html")));
        }

        /// <summary>
        /// With the project's HTML and inline JavaScript compression on, the written page loses its comment and
        /// whitespace (the HTML cleaned up on the way) and its inline script is minified.
        /// </summary>
        [Fact]
        public void SinglePageBuildCleansUpAndCompressesThePage()
        {
            using var web = RenderTestProject.Create();
            web.Project.SettingsGeneral.CompressHtmlFiles = true;
            web.Project.SettingsGeneral.CompressJavaScriptInline = true;
            BuildPage(web.Project, PageNamed(web.Project, "About"));

            var html = File.ReadAllText(Path.Combine(RenderTestProject.OutputFolderPath(web.Project), "about.html"));
            Assert.DoesNotContain("a comment", html);
            Assert.DoesNotContain("\n  <h1>", html);
            Assert.DoesNotContain("var greeting = 'Hello';", html);
            Assert.Contains("<h1>About</h1>", html);

            // An embed-code box: the script shown in a textarea comes back whole.
            using var embed = RenderTestProject.Create(RenderTestProject.PageTemplate.Replace("</body>", "<textarea><script src=\"widget.js\"></script></textarea>\n</body>"));
            embed.Project.SettingsGeneral.CompressHtmlFiles = true;
            BuildPage(embed.Project, PageNamed(embed.Project, "About"));
            Assert.Contains("<textarea><script src=\"widget.js\"></script></textarea>", File.ReadAllText(Path.Combine(RenderTestProject.OutputFolderPath(embed.Project), "about.html")));
        }

        /// <summary>
        /// A build (not a rebuild) after a full rebuild renders only the pages that changed since: the rebuild wrote
        /// every page's built state back, and the changed article makes its page dirty again.
        /// </summary>
        [Fact]
        public void BuildAfterRebuildRendersOnlyTheChangedPage()
        {
            using var web = RenderTestProject.Create();
            var context = RenderTestProject.ContextOf(web.Project);
            new FullRebuildAllController(context, OutputFlavor.Output).Run(RenderTestProject.GoOn());
            var output = RenderTestProject.OutputFolderPath(web.Project);
            File.Delete(Path.Combine(output, "index.html"));
            File.Delete(Path.Combine(output, "about.html"));
            var article = web.Project.ArticleManager.GetAllArticles(ArticleActiveMode.All).Single();
            article.Name = "Welcome back";
            article.Store(StoreInformation.All);

            new FullRebuildAllController(context, OutputFlavor.Output, noRebuildOnlyBuild: true).Run(RenderTestProject.GoOn());

            Assert.True(File.Exists(Path.Combine(output, "index.html")));
            Assert.False(File.Exists(Path.Combine(output, "about.html")));
        }
    }
}
