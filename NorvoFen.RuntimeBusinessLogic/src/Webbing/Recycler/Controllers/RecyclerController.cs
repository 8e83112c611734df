/*
 * Lists, reads and deletes the deleted-item entries of one project, each of which is a subfolder
 * of the project's deleted-items folder holding a JSON file. Listing tolerates unreadable folders,
 * while reading a single entry by path throws when its file is missing.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;

using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Webbing.Recycler.Models;

using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Recycler.Controllers;

public sealed class RecyclerController
{
	private WebProject project;

	public RecyclerController(WebProject project)
	{
		this.project = project;
	}

	public IEnumerable<RecyclerDeletedItemModel> GetDeletedItems(bool showExplicit)
	{
		// Null when the project is not loaded or has no base folder; then there is nothing to
		// list.
		var folder = project.GetRecyclerDeletedItemsFolder();

		if (folder == null)
		{
			return [];
		}

		// Folders without a JSON file come back as null and are dropped; explicit entries are kept
		// only when showExplicit is true.
		var result =
			folder
			.SafeGetDirectories()
			.Select(t => DeletedItemJsonReadWriteHelper.ReadModelFromFolder(t, throwOnError: false))
			.Where(f => f != null && (showExplicit || !f.IsExplicit))
			.Select(f => f);

		// Materialized so the folders are read once, not again on each enumeration of the result.
		var array = result.ToArray();

		return array;
	}

	/// <summary>
	/// Deletes the entry's folder as found on loading; a null model is ignored.
	/// </summary>
	public void DeleteDeletedItem(RecyclerDeletedItemModel model)
	{
		if (model != null)
		{
			var d = model.LoadedFromFolder;
			d.SafeDelete();
		}
	}

	public void DeleteAllDeletedItem()
	{
		var folder = project.GetRecyclerDeletedItemsFolder();

		if (folder == null)
		{
			return;
		}

		// Removes every entry but keeps the deleted-items folder itself.
		folder.SafeDeleteContents();
	}

	public RecyclerDeletedItemModel GetDeletedItem(DirectoryInfo recyclerFolderPath)
	{
		return DeletedItemJsonReadWriteHelper.ReadModelFromFolder(recyclerFolderPath, throwOnError: true);
	}
}
