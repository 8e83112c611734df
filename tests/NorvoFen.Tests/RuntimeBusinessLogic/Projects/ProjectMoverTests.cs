using System.IO;
using System.Linq;
using NorvoFen.RuntimeBase.ThreadPooling;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Moving;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Settings;
using NorvoFen.Tests.RuntimeBusinessLogic.TestProject;
using Ralvenor.VoyagerLibrary.Data.Sql;
using Xunit;
using ZetaShortPaths;

namespace NorvoFen.Tests.RuntimeBusinessLogic.Projects
{
    public class ProjectMoverTests
    {
        [Fact]
        public void Project_database_is_moved_from_VistaDB_into_SQL_CE()
        {
            // An older project whose database is a VistaDB file with the project schema, a project folder and a page.
            var folderPath = TestWebProject.NewProjectFolderPath();
            Directory.CreateDirectory(Path.Combine(folderPath, "content"));
            var vistaDBFilePath = Path.Combine(folderPath, "content", "content.vdb4");
            File.WriteAllBytes(vistaDBFilePath, VistaDBMoveConfiguration.EmptyVistaDB);
            var source = new VistaDBMoveConfiguration().Initialize("Data Source=" + vistaDBFilePath);
            source.DataQuerier.ExecuteNonQueryBatch(AdoNetSqlQuerier.SplitSqlStatementsOnGO(source.Sql1Tables));
            source.DataQuerier.ExecuteNonQuery("INSERT INTO [Page] ([Type], [Name], [Folder], [Active], [Visible], [Position]) VALUES (1, 'Web', '/', 1, 1, 1)");
            source.DataQuerier.ExecuteNonQuery("INSERT INTO [Page] ([Type], [ProjectFolderID], [ParentPageID], [Name], [FileName], [FileType], [Active], [Visible], [Position]) " +
                "VALUES (0, 1, 1, 'Home', 'index', '.html', 1, 1, 1)");
            var configFilePath = Path.Combine(folderPath, TestWebProject.ConfigurationFileName);
            new WebProjectSettingsConfigurationFile(configFilePath).Store();

            var destinationPath = new ProjectMoveDatabaseHelper(configFilePath).MakeSqlCeFilePath();
            using (var mover = new ProjectMover(source, ProjectMoveDatabaseHelper.MakeSqlCeMoveConfiguration(destinationPath, false), destinationPath, configFilePath))
            {
                mover.Move();
            }

            var project = TestHost.Instance.ManufactureNewWebProject(false);
            project.Load(new ZspFileOrDirectoryInfo(folderPath));
            try
            {
                var folder = project.PageManager.GetAllProjectFolders().Single();
                Assert.Equal("Web", folder.Name);
                Assert.Equal("Home", folder.ChildPages.Cast<WebPage>().Single().Name);
                // The identities go on after the copied rows.
                var page = WebPageManager.FactorNewPage(folder);
                page.Name = "New";
                page.Store(NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring.StoreInformation.All);
                Assert.Equal(3, page.ID);
            }
            finally
            {
                project.Close(WaitFinishedInfo.MainGroup, true);
            }
        }
    }
}
