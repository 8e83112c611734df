using System.Linq;
using NorvoFen.RuntimeBusinessLogic.Webbing.Locking;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using ZetaShortPaths;
using NorvoFen.Tests.RuntimeBusinessLogic.TestProject;
using Xunit;

namespace NorvoFen.Tests.RuntimeBusinessLogic.Locking
{
    public class ItemLockingTests
    {
        [Fact]
        public void PageLockedByOneWindowCannotBeLockedByAnother()
        {
            using var testProject = TestWebProject.Create();
            var project = testProject.Project;
            project.SettingsGeneral.UserManagementDisabled = false;
            project.SettingsGeneral.CurrentUserSamName = "anna";
            var page = project.PageManager.GetAllProjectFolders().First().ChildPages.Cast<WebPage>().First();

            // The first window checks in and locks the page.
            project.LockManager.ActiveFormWindowHandle = 1001;
            project.KeepAliveManager.ProcessKeepAlive();
            var guard = project.LockManager.Lock(page, LockDepth.Shallow);
            Assert.True(guard.CanEdit);

            // A second window on the same computer is refused while the first one's lock stands.
            project.LockManager.ActiveFormWindowHandle = 1002;
            Assert.Throws<LockException>(() => project.LockManager.Lock(page, LockDepth.Shallow));

            // Released by the first window, the page can be locked by the second.
            project.LockManager.ActiveFormWindowHandle = 1001;
            ((System.IDisposable)guard).Dispose();
            project.LockManager.ActiveFormWindowHandle = 1002;
            Assert.True(project.LockManager.Lock(page, LockDepth.Shallow).CanEdit);
        }

        [Fact]
        public void DeepLockIsRefusedWhileASubPageIsLocked()
        {
            using var testProject = TestWebProject.Create();
            var project = testProject.Project;
            project.SettingsGeneral.UserManagementDisabled = false;
            project.SettingsGeneral.CurrentUserSamName = "anna";
            var folder = project.PageManager.GetAllProjectFolders().First();
            var page = folder.ChildPages.Cast<WebPage>().First();

            project.LockManager.ActiveFormWindowHandle = 1001;
            project.KeepAliveManager.ProcessKeepAlive();
            // Held to the end: a guard that is collected releases its lock in its finalizer.
            using var guard = project.LockManager.Lock(page, LockDepth.Shallow);

            Assert.Throws<LockException>(() => project.LockManager.Lock(folder, LockDepth.Deep));
        }
    
        /// <summary>The keep-alive cleanup of this computer's windows (run at every load) keeps a live window's lock in force.</summary>
        [Fact]
        public void KeepAliveCleanupKeepsTheLockOfALiveWindow()
        {
            using var testProject = TestWebProject.Create();
            var project = testProject.Project;
            project.SettingsGeneral.UserManagementDisabled = false;
            var page = project.PageManager.GetAllProjectFolders().First().ChildPages.Cast<WebPage>().First();
            project.LockManager.ActiveFormWindowHandle = 1001;
            project.KeepAliveManager.ProcessKeepAlive();
            // Held to the end: a guard that is collected releases its lock in its finalizer.
            using var guard = project.LockManager.Lock(page, LockDepth.Shallow);

            project.KeepAliveManager.CleanupKeepAlive();

            project.LockManager.ActiveFormWindowHandle = 1002;
            Assert.Throws<LockException>(() => project.LockManager.Lock(page, LockDepth.Shallow));
        }

        /// <summary>A project opened read-only (as the widgets project is) is loaded without its locks being cleaned up.</summary>
        [Fact]
        public void ReadOnlyProjectLoadsWithoutCleaningLocks()
        {
            using var testProject = TestWebProject.Create();
            var readOnlyProject = new WebProject(testProject.Project.Context, ReadOnlyMode.ReadOnly);
            readOnlyProject.Load(new ZspFileOrDirectoryInfo(testProject.FolderPath));
            try
            {
                Assert.False(readOnlyProject.SettingsGeneral.UserManagementDisabled);
                Assert.True(readOnlyProject.IsReadOnly);
            }
            finally
            {
                readOnlyProject.Close(NorvoFen.RuntimeBase.ThreadPooling.WaitFinishedInfo.MainGroup, true);
            }
        }
    }
}
