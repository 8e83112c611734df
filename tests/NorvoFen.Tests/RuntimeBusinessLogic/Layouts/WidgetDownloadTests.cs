using System.IO;
using System.Linq;
using NorvoFen.BackendRuntime.WebApiAccessor;
using NorvoFen.BackendRuntime.WebApiAccessor.Models.Widgets;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles.Downloading;
using NorvoFen.Tests.Backend;
using Xunit;

namespace NorvoFen.Tests.RuntimeBusinessLogic.Layouts
{
    [Collection("Backend")]
    public class WidgetDownloadTests
    {
        private readonly BackendFixture _backend;

        public WidgetDownloadTests(BackendFixture backend)
        {
            _backend = backend;
        }

        /// <summary>
        /// A widget downloaded from the backend stand-in (as the host's downloader asks 008 for it) is installed
        /// into the project's widgets folder by 006's package installer, and the project's styles hold it.
        /// </summary>
        [Fact]
        public void DownloadedWidgetIsInstalledIntoTheProject()
        {
            using (var test = LayoutTests.CreateProjectWithLayout())
            {
                var project = test.Project;
                var result = new WidgetsRestApiManager(_backend.ServerInformation).CheckDownloadWidgetsSync(new WidgetDownloadRequestApiModel
                {
                    WidgetInfos = new[] { new WidgetInfoApiModel { WidgetID = "clock", IsIncomplete = true } }
                }).WidgetResults.Single();

                WidgetPackageStorageCoordinator.Install(result.ContentBytes,
                    new DirectoryInfo(Path.Combine(project.SettingsGeneral.LocalWidgetsFolder.FullName, result.ContentFolderName)));

                var style = project.StyleManager.GetArticleStyleByName("Clock");
                Assert.Equal("1.2", style.DynamicSettings["version"]);
            }
        }
    }
}
