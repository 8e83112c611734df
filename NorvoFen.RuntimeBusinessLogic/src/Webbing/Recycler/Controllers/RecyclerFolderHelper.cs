/*
 * Derives the recycler folders from a project's base folder: a "recycler" root holding
 * "deleted-items" and "article-versions" subfolders, each passed through CheckCreate when
 * requested. Every getter returns null when the project is null, not loaded, or lacks a base
 * folder path, and callers check for that.
 */
using System.IO;

using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Recycler.Controllers;

public static class RecyclerFolderHelper
{
	private static DirectoryInfo GetRecyclerRootFolder(this WebProject project)
	{
		if (project?.IsLoaded != true)
		{
			return null;
		}

		// An empty path counts as no base folder, so no relative recycler folder is formed.
		if (string.IsNullOrEmpty(project.SettingsGeneral.BaseFolder?.FullName))
		{
			return null;
		}

		return project.SettingsGeneral.BaseFolder.
			CombineDirectory("recycler").
			CheckCreate();
	}

	public static DirectoryInfo GetRecyclerDeletedItemsFolder(this WebProject project)
	{
		var root = project.GetRecyclerRootFolder();

		if (root == null)
		{
			return null;
		}

		return
			root.
				CombineDirectory("deleted-items").
				CheckCreate();
	}

	public static DirectoryInfo GetRecyclerArticleVersionsFolder(this WebProject project)
	{
		var root = project.GetRecyclerRootFolder();

		if (root == null)
		{
			return null;
		}

		return
			root.
				CombineDirectory("article-versions").
				CheckCreate();
	}
}
