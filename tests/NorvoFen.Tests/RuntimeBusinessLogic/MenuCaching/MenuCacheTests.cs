using NorvoFen.RuntimeBusinessLogic.Webbing.MenuCaching;
using NorvoFen.Tests.RuntimeBusinessLogic.TestProject;
using Xunit;

namespace NorvoFen.Tests.RuntimeBusinessLogic.MenuCaching
{
    public class MenuCacheTests
    {
        [Fact]
        public void CachedMenuIsDroppedWhenPagesChange()
        {
            using var testProject = TestWebProject.Create();
            var project = testProject.Project;
            var menuCache = new WebMenuCacheController(project);

            menuCache.Set("main", "<ul><li>Home</li></ul>");
            Assert.Equal("<ul><li>Home</li></ul>", new WebMenuCacheController(project).Get("main", null));

            project.DependencyManager.SetAllPreviewPagesDirty("a page was moved");

            Assert.Equal("none", menuCache.Get("main", "none"));
        }
    }
}
