/*
 * Defines the page tree that article inheritance walks, which differs from the plain parent/child
 * tree of pages. A project folder's inheritance root page acts as parent of the folder's global
 * pages, and pages directly under a project folder get that root page as their parent.
 * GetChildPages and GetParentPage both rely on CheckGetInheritanceRootPage. When the folder has no
 * root page ID yet, it picks the folder's first global page and stores that ID on the folder, so
 * reading the tree can write to the folder.
 */
using System.Collections.Generic;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Inheritance.Helper
{
    public static class InheritanceParentChildPageHelper
    {
        /// <summary>
        /// Returns the pages that inherit directly from the given page: its own child pages in all
        /// active and visible modes, plus the folder's global pages when the given page is the
        /// folder's inheritance root. A null page gives an empty collection.
        /// </summary>
        internal static WebPageCollection GetChildPages(WebPage page)
        {
            if (page == null)
            {
                return new WebPageCollection();
            }

            WebPageCollection result = new WebPageCollection();
            result.AddRange(page.WebProject.PageManager.GetPageChildPages(
                page, 
                PageActiveMode.All, 
                PageVisibleMode.All));

            WebProjectFolder pageProjectFolder = page.ProjectFolder;
            WebPage inheritanceRootPage = pageProjectFolder.CheckGetInheritanceRootPage();
            if (inheritanceRootPage != null)
            {
                if (page.ID == inheritanceRootPage.ID)
                {
                    result.AddRange(page.WebProject.PageManager.GetGlobalPages(pageProjectFolder,
                            PageActiveMode.All,
                            PageVisibleMode.All));
                }
            }

            // The page itself, and the root page when there is one, are removed so neither appears
            // as its own child, since the root is itself one of the global pages added above.
            if (inheritanceRootPage == null)
            {
                result.RemoveAll(x => x.ID == page.ID);
            }
            else
            {
                result.RemoveAll(x => x.ID == page.ID || x.ID == inheritanceRootPage.ID);
            }

            return result;
        }


        /// <summary>
        /// Returns the page an inheritance lookup should climb to: the real parent page unless that
        /// parent is a project folder, in which case the folder's inheritance root page is used.
        /// Null is returned for a null page and for the root page itself, which ends upward walks
        /// at the root.
        /// </summary>
        internal static WebPage GetParentPage(WebPage page)
        {
            if (page == null)
            {
                return null;
            }

            WebPage parentPage = page.ParentPage;
            if (parentPage != null && parentPage.IsProjectFolder)
            {
                parentPage = null;
            }

            WebPage resultPage = parentPage ?? page.ProjectFolder.CheckGetInheritanceRootPage();
            if (resultPage == null || 
                resultPage.ID == page.ID)
            {
                return null;
            }
            return resultPage;
        }

        /// <summary>
        /// Resolves the inheritance root page of a project folder, returning null for a null
        /// folder. When the stored ID is zero or less, the first global page becomes the root, and
        /// its ID is written to the folder and stored at once; with no global pages the ID stays
        /// unset and null is returned.
        /// </summary>
        public static WebPage CheckGetInheritanceRootPage(this WebProjectFolder projectFolder)
        {
            if (projectFolder == null)
            {
                return null;
            }

            var webProject = projectFolder.WebProject;
            if (projectFolder.PageItemInheritanceRootPageID <= 0)
            {
                WebPage page = projectFolder.PageManager.GetFirstGlobalPage(projectFolder, PageActiveMode.All,
                    PageVisibleMode.All);
                if (page == null)
                {
                    return null;
                }

                projectFolder.PageItemInheritanceRootPageID = page.ID;
                projectFolder.Store();
                return page;
            }

            // A stored ID is resolved with cache usage None.
            return webProject.PageManager.GetPageByID(
                projectFolder.PageItemInheritanceRootPageID, 
                Ralvenor.VoyagerLibrary.Data.Caching.DataCacheUsage.None);
        }
    }
}
