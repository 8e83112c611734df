using System;
using System.Linq;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.UrlRewriting;
using NorvoFen.RuntimeBusinessLogic.Webbing.UrlRewriting.Rendering;
using NorvoFen.Tests.RuntimeBusinessLogic.TestProject;
using Xunit;

namespace NorvoFen.Tests.RuntimeBusinessLogic.UrlRewriting
{
    public class UrlRewritingTests
    {
        [Fact]
        public void RenamedPublishedPageGetsAPermanentRedirectFromItsOldUrl()
        {
            // Global attributes are searched in the widgets project too: the host's widgets folder holds an empty one.
            if (!System.IO.Directory.Exists(TestHost.Instance.WidgetsFolder.FullName)) TestWebProject.CreateEmptyProject(TestHost.Instance.WidgetsFolder.FullName);
            using var testProject = TestWebProject.Create();
            var project = testProject.Project;
            new UrlRewritingSettings(project) { IsActive = true }.Store();
            var page = project.PageManager.GetAllProjectFolders().First().ChildPages.Cast<WebPage>().Single(p => p.Name == "About");

            // Storing a published page records its URL; publishing marks that URL as live.
            page.DatePublished = DateTime.Now;
            page.Store(StoreInformation.All);
            new UrlRewritingPageChangeController(project).NotifyPagePublished(page.ID);

            page.FileName = "opening-times";
            page.Store(StoreInformation.All);

            var text = new UrlRewritingRenderingGenerator(project, null, StoreInformation.All, project.SettingsLayout.Layout).CreateInMemory();
            Assert.Contains("RewriteEngine On", text);
            var rule = Assert.Single(text.Split('\n'), l => l.StartsWith("RewriteRule "));
            Assert.StartsWith("RewriteRule ^about\\.html$ ", rule);
            Assert.Contains("opening-times.html [R=301] # NorvoFen rule 1.", rule);
        }
    }
}
