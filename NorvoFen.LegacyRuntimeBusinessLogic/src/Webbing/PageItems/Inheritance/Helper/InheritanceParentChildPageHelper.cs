/*
 * Defines the parent/child page relation used for page item inheritance. It is the normal page
 * tree plus the project folder's inheritance root page. That root acts as parent for pages that
 * have no non-folder parent, and it receives the folder's global pages as extra children.
 * CheckGetInheritanceRootPage resolves the root and, on first use, picks one and stores it on the
 * folder.
 */
#region

using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Base;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;

#endregion

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Inheritance.Helper
{
    public static class InheritanceParentChildPageHelper
    {
        /// <summary>
        /// A null page yields an empty collection; both active and inactive, visible and invisible
        /// children are included.
        /// </summary>
        internal static WebPageCollection GetChildPages(WebPage page)
        {
            if (page == null)
            {
                return new WebPageCollection();
            }

            WebPageCollection pages = new WebPageCollection();
            pages.AddRange(page.WebProject.PageManager.GetPageChildPages(page, PageRetrieveActiveMode.ActiveAndInactive, PageRetrieveVisibilityMode.VisibleAndInvisible));

            WebProjectFolder projectFolder = page.ProjectFolder;
            WebPage rootInheritancePage = projectFolder.CheckGetInheritanceRootPage();
            // Only the root page gets the folder's global pages as additional children.
            if (rootInheritancePage != null && page.ID == rootInheritancePage.ID)
            {
                pages.AddRange(page.WebProject.PageManager.GetGlobalPages(projectFolder, PageRetrieveActiveMode.ActiveAndInactive, PageRetrieveVisibilityMode.VisibleAndInvisible));
            }
            // Removes the page itself and, when one exists, the root page, so neither is ever
            // returned as a child, even though the root is usually among the global pages.
            if (rootInheritancePage == null)
            {
                pages.RemoveAll(x => x.ID == page.ID);
            }
            else
            {
                pages.RemoveAll(x => (x.ID == page.ID) || (x.ID == rootInheritancePage.ID));
            }
            return pages;
        }

        internal static WebPage GetParentPage(WebPage page)
        {
            if (page == null)
            {
                return null;
            }
            WebPage parentPage = page.ParentPage;
            if (parentPage != null)
            {
                // A project folder is not a real parent, so the page falls back to the inheritance
                // root below.
                if (parentPage.IsProjectFolder)
                {
                    parentPage = null;
                }
            }
            WebPage pageOrRoot = (parentPage ?? CheckGetInheritanceRootPage(page.ProjectFolder));
            // If page IS root then pageOrRoot IS page.
            if (pageOrRoot == null || pageOrRoot.ID == page.ID)
            {
                return null;
            }
            return pageOrRoot;
        }

        /// <summary>
        /// Erhält die Root, die für einen Projektordner gilt.
        /// </summary>
        public static WebPage CheckGetInheritanceRootPage(this WebProjectFolder projectFolder)
        {
            if (projectFolder == null)
            {
                return null;
            }
            WebProject webProject = projectFolder.WebProject;

            // Reading the root can write. With a stored ID of 0 and a first global page 57, the
            // folder gets 57 and is stored before that page is returned. With no global page,
            // nothing is stored and null is returned.
            if (projectFolder.PageItemInheritanceRootPageID <= 0)
            {
                WebPage firstGlobalPageInProjectFolder = projectFolder.PageManager.GetFirstGlobalPage(projectFolder, PageRetrieveActiveMode.ActiveAndInactive, PageRetrieveVisibilityMode.VisibleAndInvisible);
                if (firstGlobalPageInProjectFolder == null)
                {
                    return null;
                }
                projectFolder.PageItemInheritanceRootPageID = firstGlobalPageInProjectFolder.ID;
                projectFolder.Store();
                return firstGlobalPageInProjectFolder;
            }
            // A stored ID is trusted as is; the page may still come back null if that page no
            // longer exists.
            return webProject.PageManager.GetPageByID(projectFolder.PageItemInheritanceRootPageID);
        }
    }
}
