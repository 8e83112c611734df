/*
 * Defines the page tree used for article inheritance, which differs from the plain page tree. Each
 * project folder has an inheritance root page, and the folder's global pages are treated as that
 * root's children. GetChildPages and GetParentPage walk this tree down and up. Both go through
 * CheckGetInheritanceRootPage, which may store a root choice on the folder the first time it runs.
 */
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Inheritance.Helper
{
	public static class InheritanceParentChildPageHelper
	{
		internal static WebPageCollection GetChildPages(WebPage page)
		{
			if (page == null)
				return new WebPageCollection();
			WebPageCollection result = new WebPageCollection();
			result.AddRange(page.WebProject.PageManager.GetPageChildPages(page, PageActiveMode.All, PageVisibleMode.All));
			WebProjectFolder projectFolder = page.ProjectFolder;
			WebPage folderRootPage = CheckGetInheritanceRootPage(projectFolder);
			// Only the folder's root page gets the folder's global pages as extra children.
			if (folderRootPage != null && page.ID == folderRootPage.ID)
				result.AddRange(page.WebProject.PageManager.GetGlobalPages(projectFolder, PageActiveMode.All, PageVisibleMode.All));
			// Removing the page itself and the root means neither is ever returned as a child.
			// Without this, the root would appear among its own global pages and the recursive
			// walks would revisit it.
			if (folderRootPage == null)
				result.RemoveAll(x => x.ID == page.ID);
			else
				result.RemoveAll(x => x.ID == page.ID || x.ID == folderRootPage.ID);
			return result;
		}

		internal static WebPage GetParentPage(WebPage page)
		{
			if (page == null)
				return null;
			WebPage pageParent = page.ParentPage;
			// A project folder is not a page in this tree, so a page directly under it falls back
			// to the folder's root page as its parent.
			if (pageParent != null && pageParent.IsProjectFolder)
				pageParent = null;
			WebPage parentPage = pageParent ?? CheckGetInheritanceRootPage(page.ProjectFolder);
			// The root page's fallback parent is itself, so it reports no parent.
			if (parentPage == null || parentPage.ID == page.ID)
				return null;
			return parentPage;
		}

		public static WebPage CheckGetInheritanceRootPage(this WebProjectFolder projectFolder)
		{
			if (projectFolder == null)
				return null;

			// When no root is set, the folder's first global page becomes the root and is stored
			// on the folder, so this lookup writes to storage on first use. It returns null if the
			// folder has no global page.
			if (projectFolder.PageItemInheritanceRootPageID <= 0)
			{
				//return first WebPage which is not in any folder but ProjectFolder
				WebPage firstPage = projectFolder.PageManager.GetFirstGlobalPage(projectFolder, PageActiveMode.All, PageVisibleMode.All);
				if (firstPage == null)
					return null;
				projectFolder.PageItemInheritanceRootPageID = firstPage.ID;
				projectFolder.Store();
				return firstPage;
			}
			return projectFolder.WebProject.PageManager.GetPageByID(projectFolder.PageItemInheritanceRootPageID);
		}
	}
}
