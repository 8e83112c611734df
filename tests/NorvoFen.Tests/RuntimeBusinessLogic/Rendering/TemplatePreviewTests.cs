using System.IO;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.Layouts.Core;
using NorvoFen.RuntimeBusinessLogic.Layouts.Preview;
using NorvoFen.RuntimeBusinessLogic.Layouts.Tools;
using NorvoFen.RuntimeBusinessLogic.Layouts.Variants;
using Xunit;

namespace NorvoFen.Tests.RuntimeBusinessLogic.Rendering
{
    /// <summary>
    /// The layout editor's template preview: one page of the project through the project's layout (Preview flavour).
    /// </summary>
    public class TemplatePreviewTests
    {
        [Fact]
        public void RendersThePageThroughTheLayoutAndRestoresTheOutputFolder()
        {
            using var web = RenderTestProject.Create();
            var project = web.Project;
            var outputFolder = RenderTestProject.OutputFolderPath(project);
            var previewRoot = Path.Combine(web.FolderPath, "LayoutPreview");
            var generator = new LayoutEditorPreviewGeneratorAccurate(project.Context.CachingEnvironment, project,
                BuildTests.PageNamed(project, "About").ID, previewRoot);

            generator.Initialize(new Ref<Layout>(project.GetLayout()), new Ref<LayoutVariant>(project.GetVariant()));
            generator.CreatePreviewAsync(RenderTestProject.GoOn()).GetAwaiter().GetResult();

            Assert.Contains("<h1>About</h1>", File.ReadAllText(generator.PreviewFilePath.FullName));
            Assert.False(File.Exists(Path.Combine(outputFolder, "about.html")));
            generator.Uninitialize();
            Assert.Equal(outputFolder, RenderTestProject.OutputFolderPath(project));
        }
    }
}
