using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using NorvoFen.BackendRuntime.WebApiAccessor;
using NorvoFen.BackendRuntime.WebApiAccessor.Models.Layouts;
using NorvoFen.BackendRuntime.WebApiAccessor.Models.Widgets;
using NorvoFen.RuntimeBusinessLogic.Layouts.Core;
using NorvoFen.RuntimeBusinessLogic.Layouts.Tools;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles.Downloading;
using NorvoFen.Tests.Backend;
using NorvoFen.Tests.RuntimeBusinessLogic.TestProject;
using Xunit;

namespace NorvoFen.Tests.RuntimeBusinessLogic.Layouts
{
    [Collection("Backend")]
    public class OnlineLibraryDownloadTests
    {
        private readonly BackendFixture _backend;

        public OnlineLibraryDownloadTests(BackendFixture backend)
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

        /// <summary>
        /// A layout downloaded from the backend stand-in and unpacked into the user's layouts folder (the host's
        /// downloader) is installed into the project by 006's copy controller and becomes the project's layout.
        /// </summary>
        [Fact]
        public void DownloadedLayoutIsInstalledIntoTheProject()
        {
            using (var test = LayoutTests.CreateProjectWithLayout())
            {
                var project = test.Project;
                var result = new LayoutsRestApiManager(_backend.ServerInformation).CheckDownloadLayoutSync(new LayoutDownloadRequestApiModel
                {
                    DownloadOnlyRequestedLayouts = true,
                    LayoutInfos = new[] { new LayoutInfoApiModel { LayoutID = "dark", LayoutFolderName = "Dark" } }
                }).LayoutResults.Single();
                var downloadFolderPath = Path.Combine(TestHost.Instance.FolderStorageManager.UserLayoutsFolder.FullName, result.ContentFolderName);
                using (var archive = new ZipArchive(new MemoryStream(result.ContentBytes)))
                {
                    foreach (var entry in archive.Entries)
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(downloadFolderPath, entry.FullName)));
                        entry.ExtractToFile(Path.Combine(downloadFolderPath, entry.FullName), true);
                    }
                }
                try
                {
                    LayoutToLocalProjectCopyController.Copy(project, new Layout(new DirectoryInfo(downloadFolderPath)), null, "Dark", null);

                    Assert.Equal("Dark", project.SettingsLayout.LayoutFolderName);
                    Assert.Equal(project.SettingsGeneral.LocalLayoutsFolder.FullName.TrimEnd('/'), project.GetLayout().BaseFolderPath.Parent.FullName);
                }
                finally
                {
                    Directory.Delete(downloadFolderPath, true);
                }
            }
        }
    }
}
