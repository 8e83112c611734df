using System;
using System.IO;
using NorvoFen.RuntimeApp.Upgrading;
using NorvoFen.RuntimeBase.ThreadPooling;
using NorvoFen.RuntimeBusinessLogic.FolderStorages;
using NorvoFen.RuntimeBusinessLogic.Upgrading.WebProject;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.Tests.NewConverter;
using NorvoFen.Tests.RuntimeBusinessLogic.TestProject;
using ZetaShortPaths;
using Xunit;

namespace NorvoFen.Tests.RuntimeApp
{
    public class InPlaceUpgradeTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "runtime-app-upgrade-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(_folder)) Directory.Delete(_folder, true);
        }

        [Fact]
        public void TheTestProjectIsUpgradedInPlaceThroughTheNewConverterRuntime()
        {
            var host = new RuntimeAppTestHost(_folder);
            host.Start();
            try
            {
                using (var testProject = TestWebProject.Create())
                {
                    UpgradeEverythingTests.SetBack(testProject.Project, 241);
                    // The app's read-only project of the folder, in a context on the app's host (as 027 makes one).
                    var context = new WebProjectContext
                    {
                        CachingEnvironment = host, GlobalFolderEnvironment = host, PreviewOutputWebServerEnvironment = host,
                        WebEnvironment = host, PersistanceEnvironment = testProject.Project.Context.PersistanceEnvironment,
                    };
                    WebProject projectNoLoad = null;

                    var result = WebProjectNewUpgradeController.PerformUpgradeWithLinkedNewConverterRuntime(
                        new WebProjectUpgradePerformInformation { WebProjectBaseFolderPath = testProject.FolderPath, BackupEnvironment = host, Validate = true },
                        new WebProjectNewUpgradeControllerAdditionalInformation
                        {
                            QuickLoadWebProjectReadOnlyFunc = path =>
                            {
                                projectNoLoad = new WebProject(context, ReadOnlyMode.ReadOnly);
                                projectNoLoad.QuickLoad(new ZspFileOrDirectoryInfo(path));
                                return projectNoLoad;
                            },
                            PhpCheckEnvironment = host,
                            GlobalFolderEnvironment = host,
                        });

                    Assert.Empty(result.Exceptions);
                    Assert.False(result.Cancelled);
                    Assert.Equal(testProject.FolderPath, result.ProjectBasePath);
                    Assert.Contains("Es wurde eine Verknüpfung entfernt.", result.EndUserInfos);

                    var upgraded = UpgradeEverythingTests.Open(testProject);
                    try
                    {
                        Assert.Equal(250, upgraded.GetDatabaseVersion());
                    }
                    finally
                    {
                        upgraded.Close(WaitFinishedInfo.MainGroup, true);
                    }
                }
            }
            finally
            {
                host.Exit();
            }
        }
    }
}
