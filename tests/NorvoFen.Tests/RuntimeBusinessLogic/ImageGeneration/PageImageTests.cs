using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using NorvoFen.RuntimeBusinessLogic.Preview;
using NorvoFen.RuntimeBusinessLogic.Webbing.ImageGeneration;
using NorvoFen.Tests.RuntimeBusinessLogic.Rendering;
using Xunit;

namespace NorvoFen.Tests.RuntimeBusinessLogic.ImageGeneration
{
    public class PageImageTests
    {
        /// <summary>
        /// The page is built, then pictured through the screenshot client and 005's image printing by the print program
        /// stand-in (as zpprint.exe in the engine folder), which loads it from the output web server (here the output
        /// folder's file URL) and draws its text; the picture lands as print.png in the project's temporary folder.
        /// </summary>
        [Fact]
        public async Task PageImageOfABuiltPageShowsItsText()
        {
            using var web = RenderTestProject.Create();
            var project = web.Project;
            project.Context.PreviewOutputWebServerEnvironment = new OutputServer(new Uri(RenderTestProject.OutputFolderPath(project)).AbsoluteUri);
            var engineFolderPath = Directory.CreateDirectory(Path.Combine(web.FolderPath, "engine")).FullName;
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PrintProgram.exe"), Path.Combine(engineFolderPath, "zpprint.exe"));
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Newtonsoft.Json.dll"), Path.Combine(engineFolderPath, "Newtonsoft.Json.dll"));

            var result = await new WebPageImageGenerationController(RenderTestProject.ContextOf(project)).PrintAsync(new WebPageImageGenerationInformation
            {
                PageIDToPrint = BuildTests.PageNamed(project, "About").ID, AllowBuild = true, BrowserWindowSize = new Size(400, 300),
                ScreenshotEngineExeFolderPath = new DirectoryInfo(engineFolderPath), Cancelable = RenderTestProject.GoOn()
            });

            Assert.Equal(Path.Combine(project.SettingsGeneral.TempFolder.FullName, "print.png"), result.ImageFilePath.FullName);
            using var image = new Bitmap(result.ImageFilePath.FullName);
            Assert.Equal(new Size(400, 300), image.Size);
            Assert.Contains(Enumerable.Range(0, 100), x => image.GetPixel(x, 15).R < 128);
        }

        private sealed class OutputServer : IPreviewOutputWebServerEnvironment
        {
            public OutputServer(string url) => ExternalPreviewBaseFullAbsoluteUrl = url;
            public string ExternalPreviewBaseFullAbsoluteUrl { get; }
            public string InternalPreviewBaseFullAbsoluteUrl => null;
            public string ExternalPreviewBaseFullRootAbsoluteUrl => null;
            public string PreviewWebServerGetFileUrl => null;
            public string PreviewWebServerInlineEditingBaseUrl => null;
            public string ApacheInternalPreviewBaseFullAbsoluteUrl => null;
            public string ApacheExternalPreviewBaseFullAbsoluteUrl => null;
        }
    }
}
