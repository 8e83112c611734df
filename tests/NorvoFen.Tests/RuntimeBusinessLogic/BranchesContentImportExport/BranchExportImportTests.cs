using System.IO;
using System.Linq;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.Branches;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.Tests.RuntimeBusinessLogic.TestProject;
using Xunit;
using ZetaShortPaths;

namespace NorvoFen.Tests.RuntimeBusinessLogic.BranchesContentImportExport
{
    public class BranchExportImportTests
    {
        [Fact]
        public void BranchExportedToXmlIsImportedIntoAnotherProject()
        {
            using var source = TestWebProject.Create();
            // An empty project receives the branch (deleting the pages of a project without a layout has no page template to go by).
            var destinationFolderPath = TestWebProject.NewProjectFolderPath();
            TestWebProject.CreateEmptyProject(destinationFolderPath);
            var destination = TestHost.Instance.ManufactureNewWebProject(false);
            destination.Load(new ZspFileOrDirectoryInfo(destinationFolderPath));
            TestWebProject.AddLayout(destination);
            var page = source.Project.PageManager.GetAllProjectFolders().First().ChildPages.Cast<WebPage>().First();
            page.Title = "Opening hours and holidays";
            page.Store(StoreInformation.All);

            var export = new BranchContentExportInformation
            {
                WebProject = source.Project,
                DestinationRootFolderPath = new DirectoryInfo(source.FolderPath),
                Name = "bakery-branch"
            };
            BranchContentExportController.Export(export);
            var xmlFilePath = export.GetDestinationFilePathIntelligent();
            Assert.Equal("bakery-branch.xml", xmlFilePath!.Name);

            try
            {
                BranchContentImportController.Import(new BranchContentImportInformation
                {
                    WebProject = destination,
                    SourcePath = new ZspFileOrDirectoryInfo(xmlFilePath.FullName)
                });

                string[] titles(WebProject p) => p.PageManager.GetAllPagesDeep(PageActiveMode.All, PageDirtyMode.All, StoreInformation.All)
                    .Select(x => x.Title).OrderBy(x => x).ToArray();
                Assert.Contains("Opening hours and holidays", titles(destination));
                Assert.Equal(titles(source.Project), titles(destination));
            }
            finally
            {
                destination.Close(NorvoFen.RuntimeBase.ThreadPooling.WaitFinishedInfo.MainGroup, true);
                Directory.Delete(destinationFolderPath, true);
            }
        }
    }
}
