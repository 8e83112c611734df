using System.Drawing;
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
        private static string[] titles(WebProject project) =>
            project.PageManager.GetAllPagesDeep(PageActiveMode.All, PageDirtyMode.All, StoreInformation.All).Select(x => x.Title).OrderBy(x => x).ToArray();

        /// <summary>Exports the test project (one page retitled) and imports the branch from the given path into another copy of it.</summary>
        private static void exportAndImport(BranchContentExportInformation export, System.Func<BranchContentExportInformation, string> importPath)
        {
            var source = export.WebProject;
            var page = source.PageManager.GetAllProjectFolders().First().ChildPages.Cast<WebPage>().First();
            page.Title = "Opening hours and holidays";
            page.Store(StoreInformation.All);
            BranchContentExportController.Export(export);

            using var destination = TestWebProject.Create();
            BranchContentImportController.Import(new BranchContentImportInformation
            {
                WebProject = destination.Project,
                SourcePath = new ZspFileOrDirectoryInfo(importPath(export))
            });

            Assert.Contains("Opening hours and holidays", titles(destination.Project));
            Assert.Equal(titles(source), titles(destination.Project));
        }

        [Fact]
        public void BranchExportedToOneXmlFileIsImportedIntoAnotherProject()
        {
            using var source = TestWebProject.Create();
            exportAndImport(new BranchContentExportInformation
            {
                WebProject = source.Project,
                DestinationRootFolderPath = new DirectoryInfo(source.FolderPath),
                Name = "bakery-branch"
            }, export =>
            {
                var xmlFilePath = export.GetDestinationFilePathIntelligent();
                Assert.Equal("bakery-branch.xml", xmlFilePath!.Name);
                return xmlFilePath.FullName;
            });
        }

        /// <summary>Content exported as a folder: branch.xml with its media (here the list picture) beside it, imported from the folder.</summary>
        [Fact]
        public void ContentExportedToAFolderIsImportedFromThatFolder()
        {
            using var source = TestWebProject.Create();
            using var listImage = new Bitmap(120, 80);
            exportAndImport(new BranchContentExportInformation
            {
                WebProject = source.Project,
                DestinationRootFolderPath = new DirectoryInfo(source.FolderPath),
                Name = "bakery-content",
                ListImage = listImage,
                ExportAsSingleFile = false
            }, export =>
            {
                var folder = export.GetDestinationBaseFolderPathIntelligent()!;
                Assert.Equal(new[] { "branch.png", "branch.xml" }, folder.GetFiles().Select(f => f.Name).OrderBy(n => n).ToArray());
                Assert.DoesNotContain("branchImage", File.ReadAllText(Path.Combine(folder.FullName, "branch.xml")));
                return folder.FullName;
            });
        }
    }
}
