using System;
using System.IO;
using NorvoFen.RuntimeApp.Upgrading;
using NorvoFen.RuntimeBase.ThreadPooling;
using NorvoFen.RuntimeBusinessLogic.FolderStorages;
using NorvoFen.RuntimeBusinessLogic.Upgrading.WebProject;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.Tests.NewConverter;
using NorvoFen.Tests.RuntimeBusinessLogic.TestProject;
using Ralvenor.VoyagerLibrary.Common.IO;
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

        private static WebProjectContext contextOf(RuntimeAppTestHost host, TestWebProject testProject) => new WebProjectContext
        {
            CachingEnvironment = host, GlobalFolderEnvironment = host, PreviewOutputWebServerEnvironment = host,
            WebEnvironment = host, PersistanceEnvironment = testProject.Project.Context.PersistanceEnvironment,
        };

        /// <summary>The in-place upgrade as the app calls it: its read-only project of the folder, in a context on its host (as 027 makes one).</summary>
        private static WebProjectUpgradePerformResult upgrade(RuntimeAppTestHost host, TestWebProject testProject, Cancelable progress = null) =>
            WebProjectNewUpgradeController.PerformUpgradeWithLinkedNewConverterRuntime(
                new WebProjectUpgradePerformInformation
                    { WebProjectBaseFolderPath = testProject.FolderPath, BackupEnvironment = host, Validate = true, Progress = progress },
                new WebProjectNewUpgradeControllerAdditionalInformation
                {
                    QuickLoadWebProjectReadOnlyFunc = path =>
                    {
                        var project = new WebProject(contextOf(host, testProject), ReadOnlyMode.ReadOnly);
                        project.QuickLoad(new ZspFileOrDirectoryInfo(path));
                        return project;
                    },
                    PhpCheckEnvironment = host,
                    GlobalFolderEnvironment = host,
                });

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

                    var result = upgrade(host, testProject);

                    Assert.Empty(result.Exceptions);
                    Assert.False(result.Cancelled);
                    Assert.Equal(testProject.FolderPath, result.ProjectBasePath);
                    Assert.Contains("Es wurde eine Verknüpfung entfernt.", result.EndUserInfos);
                    Assert.Equal(250, UpgradeEverythingTests.DatabaseVersionOf(testProject));
                }
            }
            finally
            {
                host.Exit();
            }
        }

        [Fact]
        public void CancelledUpgradeLeavesTheProjectAndReopensTheAppsProject()
        {
            var host = new RuntimeAppTestHost(_folder);
            host.Start();
            try
            {
                using (var testProject = TestWebProject.Create())
                {
                    UpgradeEverythingTests.SetBack(testProject.Project, 241);
                    host.Project = new WebProject(contextOf(host, testProject), ReadOnlyMode.Writable);
                    host.Project.Events.CheckOpen.Add((_, e) => e.Success = true);
                    host.Project.Load(new ZspFileOrDirectoryInfo(testProject.FolderPath));

                    // Cancelled when the conversion of the copy is about to start.
                    var result = upgrade(host, testProject, state => (state as string)?.Contains("Projekt konvertieren") == true ? CancelMode.All : CancelMode.None);

                    Assert.True(result.Cancelled);
                    Assert.Empty(result.Exceptions);
                    Assert.Equal(testProject.FolderPath, result.ProjectBasePath);
                    Assert.True(host.Project.IsLoaded);
                    host.Project.Close(WaitFinishedInfo.MainGroup, true);
                    Assert.Equal(241, UpgradeEverythingTests.DatabaseVersionOf(testProject));
                }
            }
            finally
            {
                host.Exit();
            }
        }
    }
}
