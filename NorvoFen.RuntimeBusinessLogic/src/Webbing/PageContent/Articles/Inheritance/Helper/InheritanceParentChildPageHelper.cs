using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Inheritance.Helper
{
    /// <summary>
    /// Defines the inheritance parent child page helper.
    /// </summary>
    public static class InheritanceParentChildPageHelper
    {
        /// <summary>
        /// Gets the child pages.
        /// </summary>
        /// <param name="page">The page.</param>
        /// <returns>
        /// The child pages.
        /// </returns>
        internal static WebPageCollection GetChildPages(WebPage page)
        {
            if (page == null)
            {
                return new WebPageCollection();
            }
            else
            {
                // The child list may include global pages and must never include the page itself
                // or the root page, since recursive callers would otherwise loop.
                var list = new WebPageCollection();

                // Child pages.
                list.AddRange(page.WebProject.PageManager.GetPageChildPages(page, PageActiveMode.All, PageVisibleMode.All));

                // But the special case is when page is root inheritance page needs to include the global pages as well.
                var projectFolder = page.ProjectFolder;

                // If this is Root inheritance page, it needs to include all the children global articles as well.
                var rootInheritancePage = projectFolder.CheckGetInheritanceRootPage();
                if (rootInheritancePage != null && page.ID == rootInheritancePage.ID)
                {
                    // The root inheritance page acts as parent of all global pages in its folder.
                    list.AddRange(page.WebProject.PageManager.GetGlobalPages(projectFolder, PageActiveMode.All, PageVisibleMode.All));
                }

                if (rootInheritancePage == null)
                {
                    list.RemoveAll(x => x.ID == page.ID);
                }
                else
                {
                    // The root page is removed even from another page's children, so it is never
                    // reached as a child.
                    list.RemoveAll(x => x.ID == page.ID || x.ID == rootInheritancePage.ID);
                }

                return list;
            }
        }

        /// <summary>
        /// Gets the parent page.
        /// </summary>
        /// <param name="page">The page.</param>
        /// <returns>
        /// The parent page.
        /// </returns>
        internal static WebPage GetParentPage(WebPage page)
        {
            if (page == null)
            {
                return null;
            }

            var parentPage = page.ParentPage;

            // Page can have parent project folder (it has not has to be exactly project folder it must be Virtual Root).
            if (parentPage != null && parentPage.IsProjectFolder)
            {
                parentPage = null;
            }

            var selectiveParentPage = parentPage ?? CheckGetInheritanceRootPage(page.ProjectFolder);
            // The root page has no parent of its own; returning itself would make parent walks
            // loop.
            if (selectiveParentPage == null || selectiveParentPage.ID == page.ID)
            {
                return null;
            }

            return selectiveParentPage;
        }

        /// <summary>
        /// Checks and gets inheritance root page.
        /// </summary>
        /// <param name="projectFolder">The project folder.</param>
        /// <returns>
        /// Returns inheritance root page. The method also creates it if not already created.
        /// </returns>
        public static WebPage CheckGetInheritanceRootPage(this WebProjectFolder projectFolder)
        {
            if (projectFolder == null)
            {
                return null;
            }

            var webProject = projectFolder.WebProject;

            // This lookup writes: the first global page becomes the root and is stored on the
            // folder, so calling it changes state.
            if (projectFolder.ArticleInheritanceRootPageID <= 0)
            {
                var page = projectFolder.PageManager.GetFirstGlobalPage(projectFolder, PageActiveMode.All, PageVisibleMode.All);
                if (page == null)
                {
                    return null;
                }

                projectFolder.ArticleInheritanceRootPageID = page.ID;
                projectFolder.Store();
                return page;
            }
            else
            {
                // A stored ID is trusted as is, even if that page no longer exists.
                return webProject.PageManager.GetPageByID(projectFolder.ArticleInheritanceRootPageID);
            }
        }

    }
}
