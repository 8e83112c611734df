using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using NorvoFen.LicensingV125;
using NorvoFen.RuntimeBusinessLogic.BuildPublish.Build;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Rendering.Rss;
using NorvoFen.RuntimeBusinessLogic.Webbing.FaviconsEtAl;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using Xunit;

namespace NorvoFen.Tests.RuntimeBusinessLogic.Rendering
{
    /// <summary>
    /// The build controllers on the test project: every page (full rebuild) or one page to HTML files.
    /// </summary>
    public class BuildTests
    {
        /// <summary>
        /// Every page through the layout's page template and its scripts, the sitemap, robots.txt, the RSS feed of the
        /// page that names one, the favicons from the imported source image, and the fingerprint page; the run is
        /// unlicensed: the pages carry the freeware notice and the fingerprint page the freeware key's hash.
        /// </summary>
        [Fact]
        public void FullRebuildWritesEveryPageWithSitemapRobotsRssFaviconsAndFingerprint()
        {
            using var web = RenderTestProject.Create();
            var project = web.Project;
            project.SettingsGeneral.WantGenerateRobotsTxt = true;
            project.SettingsGeneral.RssGenerationOption = ProjectRssGenerationOption.GenerateRssFeedForAllItemsExceptTheMarkedArticles;
            var home = project.PageManager.GetAllPagesFlat(null).Single(p => p.Name == "Home");
            project.AttributeManager.SetPageAttributeIfModified(home, "rss_filename", "feed.xml");
            var source = Path.Combine(web.FolderPath, "icon-source.png");
            using (var bitmap = new Bitmap(64, 64)) bitmap.Save(source, ImageFormat.Png);
            new FaviconsEtAlHelper(project).ImportSourceImage(source);

            new FullRebuildAllController(RenderTestProject.ContextOf(project), OutputFlavor.Output).Run(RenderTestProject.GoOn());

            var output = RenderTestProject.OutputFolderPath(project);
            var team = File.ReadAllText(Path.Combine(output, "team.html"));
            Assert.Contains("<h1>Team</h1>", team);
            Assert.Contains("Pagewright", team);
            Assert.True(File.Exists(Path.Combine(output, "index.html")));
            Assert.True(File.Exists(Path.Combine(output, "about.html")));
            Assert.Contains("https://www.example.com/about.html", File.ReadAllText(Path.Combine(output, "sitemap.xml")));
            Assert.True(File.Exists(Path.Combine(output, "robots.txt")));
            Assert.Contains("<title>Welcome</title>", File.ReadAllText(Path.Combine(output, "feed.xml")));
            Assert.Single(Directory.GetFiles(Path.Combine(output, "media", "files"), "readme*.txt"));
            Assert.True(File.Exists(Path.Combine(output, "favicon.ico")));
            Assert.Equal("Freeware", LicenseManager.Instance.CurrentVersionName);
            Assert.Contains($"name=\"license\" content=\"{LicenseManager.Instance.LicenseKeyHash}\"", File.ReadAllText(Path.Combine(output, "assets", "index.html")));
        }
    }
}
