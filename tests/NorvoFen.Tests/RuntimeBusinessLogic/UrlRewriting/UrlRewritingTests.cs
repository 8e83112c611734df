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

            // The project's own rules come first (found in the project, so the widgets project is not searched).
            project.AttributeManager.SetGlobalAttributeIfModified("rewrite-additional-rules", "RewriteRule ^old-shop$ /shop [R=301]");
            project.AttributeManager.SetGlobalAttributeIfModified("rewrite-additional-rules-internal", "# kept by the editor");

            var text = new UrlRewritingRenderingGenerator(project, null, StoreInformation.All, project.SettingsLayout.Layout).CreateInMemory();
            Assert.Contains("RewriteEngine On", text);
            var rules = text.Split('\n').Where(l => l.StartsWith("RewriteRule ") || l.StartsWith("# kept")).ToArray();
            Assert.Equal(3, rules.Length);
            Assert.Equal("RewriteRule ^old-shop$ /shop [R=301]", rules[0].TrimEnd());
            Assert.Equal("# kept by the editor", rules[1].TrimEnd());
            Assert.StartsWith("RewriteRule ^about\\.html$ ", rules[2]);
            Assert.Contains("opening-times.html [R=301] # NorvoFen rule 1.", rules[2]);
        }
    }
}
