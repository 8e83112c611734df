using System.IO;
using System.Linq;
using NorvoFen.RuntimeBusinessLogic.Layouts.Bundling.Rendering;
using NorvoFen.RuntimeBusinessLogic.Rendering.Engine;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using Xunit;

namespace NorvoFen.Tests.RuntimeBusinessLogic.Layouts
{
    public class BundlingTests
    {
        /// <summary>
        /// The layout's bundled LESS and script sources become bundle.css and bundle.js in the output media
        /// folder: the jobs as the render file operations make them, each bundle written as they write it
        /// (the LESS compiled by the dotless stand-in, its relative url() pointed from the bundle's folder).
        /// </summary>
        [Fact]
        public void BundlesTheLayoutsCssAndScripts()
        {
            using (var test = LayoutTests.CreateProjectWithLayout())
            {
                var project = test.Project;
                var jobs = new BundleRenderJobCreationController(project.Context.GetFolderScopeSearchContext(project))
                    .GenerateJobs(null, new StoreInformation(OutputFlavor.Output));
                var engine = new RenderEngine(new RenderEngineContext
                {
                    WebProject = project,
                    GlobalFolderEnvironment = project.Context.GlobalFolderEnvironment,
                    CachingEnvironment = project.Context.CachingEnvironment,
                    PersistanceEnvironment = project.Context.PersistanceEnvironment,
                    LayoutAndVariantLocator = project.Context.LayoutAndVariantLocator
                });
                foreach (var job in jobs) new BundleRenderCreationController(project, engine).CreateBundle(null, job);

                Assert.Equal(new[] { "bundle.css", "bundle.js" }, jobs.Select(j => Path.GetFileName(j.AbsolutePath2)).OrderBy(n => n).ToArray());
                var css = File.ReadAllText(jobs.Single(j => j.AbsolutePath2.EndsWith(".css")).AbsolutePath2);
                Assert.Contains("#264d73", css);
                Assert.Contains("url(css/../images/back.png)", css);
                Assert.Equal("var testLayout = 1;\n", File.ReadAllText(jobs.Single(j => j.AbsolutePath2.EndsWith(".js")).AbsolutePath2));
            }
        }
    }
}
