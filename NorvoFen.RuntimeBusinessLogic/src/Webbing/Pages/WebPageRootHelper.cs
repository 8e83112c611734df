/*
 * Builds a memory-only root page, /index.html, attached to the project's first project folder, or
 * to a new folder named / if none exists.
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing.Pages
{
#region Using directives

using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

#endregion

public static class WebPageRootHelper
{
	public static WebPage CreateInMemoryTemporaryRootPage(WebProject project)
	{
		var retVal = new WebPage(project.PageManager)
		{
			IsTemporaryInMemoryOnly = true,
			FolderName = "/",
			FileName = "index",
			FileType = ".html",
			ProjectFolder = checkGetCreateProjectFolder(project)
		};

		return retVal;
	}

	private static WebProjectFolder checkGetCreateProjectFolder(WebProject project) {
		// All active and visible modes are included, so inactive or hidden folders also count.
		var retVal = project.PageManager.GetFirstProjectFolder(PageActiveMode.All, PageVisibleMode.All);

		if (retVal == null) {
			retVal = new WebProjectFolder(project.PageManager);
			retVal.FolderName = "/";
		}

		return retVal;
	}

}
}
