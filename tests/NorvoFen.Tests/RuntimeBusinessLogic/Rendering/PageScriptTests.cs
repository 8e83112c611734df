using System.IO;
using Xunit;

namespace NorvoFen.Tests.RuntimeBusinessLogic.Rendering
{
    /// <summary>
    /// The layout's page script runs through the JavaScript runner with the page script objects as its globals.
    /// </summary>
    public class PageScriptTests
    {
        [Fact]
        public void TheLayoutsScriptReadsThePageItsChildPagesAndArticles()
        {
            const string template = "<$ var names = []; for (var i = 0; i < page.pages.count; i++) { names.push(page.pages.item(i).name); } $>" +
                "<p><$= page.name $>|<$= names.join(',') $>|<$= page.articles.count > 0 ? page.articles.item(0).headline : '-' $></p>";
            using var web = RenderTestProject.Create(template);
            BuildTests.BuildPage(web.Project, BuildTests.PageNamed(web.Project, "About"));
            BuildTests.BuildPage(web.Project, BuildTests.PageNamed(web.Project, "Home"));

            var output = RenderTestProject.OutputFolderPath(web.Project);
            Assert.Equal("<p>About|Team|-</p>", File.ReadAllText(Path.Combine(output, "about.html")));
            Assert.Equal("<p>Home||Welcome</p>", File.ReadAllText(Path.Combine(output, "index.html")));
        }
    }
}
