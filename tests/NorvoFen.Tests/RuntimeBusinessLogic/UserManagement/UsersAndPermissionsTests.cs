using System.Linq;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.UserManagement;
using NorvoFen.Tests.RuntimeBusinessLogic.TestProject;
using Xunit;

namespace NorvoFen.Tests.RuntimeBusinessLogic.UserManagement
{
    public class UsersAndPermissionsTests
    {
        [Fact]
        public void GroupPermissionOnFolderIsEntailedToItsPages()
        {
            using var testProject = TestWebProject.Create();
            var project = testProject.Project;
            project.SettingsGeneral.UserManagementDisabled = false;

            var group = new WebUserGroup(project) { Name = "Editors", Role = UserRole.Editor, IsActive = true };
            group.Store(StoreInformation.All);
            var user = new WebUser(project) { SamName = "anna", IsActive = true };
            user.Store(StoreInformation.All);
            user.AddToGroup(group);

            var folder = project.PageManager.GetAllProjectFolders().First();
            var page = folder.ChildPages.Cast<WebPage>().First();
            var permission = new WebPagePermission(folder) { UserGroupID = group.ID, CanEditPage = true, Entail = true };
            permission.Store(StoreInformation.All);
            permission.Store(StoreInformation.All);
            Assert.Single(folder.Permissions);

            project.SettingsGeneral.CurrentUserSamName = "anna";
            Assert.Equal("anna", project.UserManager.GetUserBySamName("anna", UserRetrieveActiveMode.OnlyActive)?.SamName);
            Assert.True(user.IsMemberOfGroup(group));
            Assert.True(project.PermissionManager.HasPagePermission(page.ID, UserPagePermission.EditPage));
            Assert.False(project.PermissionManager.HasPagePermission(page.ID, UserPagePermission.AddSubPages));
        }

        [Fact]
        public void StoredPasswordLogsInAndAnAdministratorMayDoEverything()
        {
            using var testProject = TestWebProject.Create();
            var project = testProject.Project;
            project.SettingsGeneral.UserManagementDisabled = false;
            new WebUser(project) { SamName = "ben", IsActive = true, Password = "s3cret" }.Store(StoreInformation.All);

            var user = project.UserManager.GetUserBySamName("ben", UserRetrieveActiveMode.OnlyActive);
            Assert.True(user.CanLogin("s3cret"));
            Assert.False(user.CanLogin("S3cret"));

            var page = project.PageManager.GetAllProjectFolders().First().ChildPages.Cast<WebPage>().First();
            project.SettingsGeneral.CurrentUserSamName = "ben";
            Assert.False(project.PermissionManager.HasPagePermission(page.ID, UserPagePermission.Read));
            var administrators = new WebUserGroup(project) { Name = "Administrators", Role = UserRole.Administrator, IsActive = true };
            administrators.Store(StoreInformation.All);
            user.AddToGroup(administrators);
            Assert.True(user.IsAdministrator);
            Assert.True(project.PermissionManager.HasPagePermission(page.ID, UserPagePermission.AddSubPages));
        }
    }
}
