using System.IO;
using NorvoFen.RuntimeBusinessLogic.Layouts.Templates.Files;
using NorvoFen.RuntimeBusinessLogic.Layouts.Tools;
using NorvoFen.RuntimeBusinessLogic.Rendering.FileOperations.TemplateFileProcessing;
using NorvoFen.RuntimeBusinessLogic.Rendering.Scripting.ErrorHandling;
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

        /// <summary>
        /// #val() takes the layout's value of that name; the program's shared layout is looked in last.
        /// </summary>
        [Fact]
        public void AValMacroTakesTheLayoutsValue()
        {
            using var web = RenderTestProject.Create("<p>#val(mainColor)</p>");
            BuildTests.BuildPage(web.Project, BuildTests.PageNamed(web.Project, "About"));

            Assert.Equal("<p>#336699</p>", File.ReadAllText(Path.Combine(RenderTestProject.OutputFolderPath(web.Project), "about.html")));
        }

        /// <summary>
        /// A failing script stops the build with the interpreter's error, which names the template file and the failing
        /// line of the script.
        /// </summary>
        [Fact]
        public void AScriptErrorNamesTheTemplateAndTheLine()
        {
            using var web = RenderTestProject.Create("<p>\n<$= nosuch.thing $>\n</p>");
            var page = BuildTests.PageNamed(web.Project, "About");

            var error = Assert.IsType<InterpreterException>(Record.Exception(() => BuildTests.BuildPage(web.Project, page)));

            Assert.Equal(PageTemplateFileManager.GetPageTemplateFilePath(page, web.Project.GetLayout()).FullName, error.SourceFilePath);
            Assert.Contains("nosuch.thing", error.SourceLine);
            Assert.Contains("nosuch is not defined", error.Message);

            // A hidden region nested in another one still gives the interpreter's error with the listed source.
            using var nested = RenderTestProject.Create("<$ /* {{OmitSourceOutput:Begin}} */ $>\n<$ /* {{OmitSourceOutput:Begin}} */ $>\n<p>\n" +
                "<$ /* {{OmitSourceOutput:End}} */ $>\n<$ /* {{OmitSourceOutput:End}} */ $>\n<$= nosuch.thing $>\n");
            var nestedError = Assert.IsType<InterpreterException>(Record.Exception(() => BuildTests.BuildPage(nested.Project, BuildTests.PageNamed(nested.Project, "About"))));
            Assert.Contains("nosuch.thing", nestedError.CompleteSourceTextWithHiddenRegions);
        }

        /// <summary>
        /// system.lessBlock() turns LESS into CSS; an error in the LESS stops the build with the LESS error.
        /// </summary>
        [Fact]
        public void ALessBlockBecomesCssAndItsErrorStopsTheBuild()
        {
            using var web = RenderTestProject.Create("<style><$= system.lessBlock('@c: #336699; .a { color: @c; }') $></style>");
            BuildTests.BuildPage(web.Project, BuildTests.PageNamed(web.Project, "About"));
            Assert.Contains("#336699", File.ReadAllText(Path.Combine(RenderTestProject.OutputFolderPath(web.Project), "about.html")));

            using var broken = RenderTestProject.Create("<style><$= system.lessBlock('.a { color: @nosuch; }') $></style>");
            var error = Assert.IsType<InterpreterException>(Record.Exception(() => BuildTests.BuildPage(broken.Project, BuildTests.PageNamed(broken.Project, "About"))));

            Assert.Contains(nameof(LessException), error.Message);
        }
    }
}
