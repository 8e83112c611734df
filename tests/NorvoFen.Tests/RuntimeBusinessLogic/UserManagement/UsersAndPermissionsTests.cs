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
            new WebPagePermission(folder) { UserGroupID = group.ID, CanEditPage = true, Entail = true }.Store(StoreInformation.All);

            project.SettingsGeneral.CurrentUserSamName = "anna";
            Assert.Equal("anna", project.UserManager.GetUserBySamName("anna", UserRetrieveActiveMode.OnlyActive)?.SamName);
            Assert.True(user.IsMemberOfGroup(group));
            Assert.True(project.PermissionManager.HasPagePermission(page.ID, UserPagePermission.EditPage));
            Assert.False(project.PermissionManager.HasPagePermission(page.ID, UserPagePermission.AddSubPages));
        }
    }
}
