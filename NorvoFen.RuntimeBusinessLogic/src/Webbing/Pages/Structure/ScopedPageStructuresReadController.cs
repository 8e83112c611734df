using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

using NorvoFen.RuntimeBase.Caching;
using NorvoFen.RuntimeBase.Sys.Json;
using NorvoFen.RuntimeBusinessLogic.Layouts.Scopes;

using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Pages.Structure;

/// <summary>
/// Reads page-structure templates from the layout folders of the search context. The full list and
/// each single structure are held in the memory cache if one is available.
/// </summary>
public sealed class ScopedPageStructuresReadController
{
	private FolderScopeSearchContext _searchContext;

	/// <summary>
	/// Prefix for <see cref="PageStructureModel"/> cache entries.
	/// </summary>
	private const string PageStructureFileCacheKeyPrefix = "PageStructureFile-2376476-";

	/// <summary>
	/// Constructs a <see cref="ScopedPageStructuresReadController"/> instance.
	/// </summary>
	/// <param name="searchContext"></param>
	public ScopedPageStructuresReadController(FolderScopeSearchContext searchContext)
	{
		this._searchContext = searchContext;
	}

	/// <summary>
	/// Reads all page structures (absolute path variant) and sets <see cref="PageStructureModel.ReadFromJsonFilePath"/>.
	/// </summary>
	/// <returns>The information collected with <see cref="PageStructureModel"/> objects and errors.</returns>
	public ReadPageStructureInformation ReadAllArticlePageStructures(bool allowCache = true)
	{
		// The key is built from the search context, so contexts that yield a different key never
		// share the aggregated list.
		string cacheKey = MemCacheHelper.MakeKey(this._searchContext.MakeKeyPreferLayout(), "ReadAllArticlePageStructures");

		if (allowCache == true)
		{
			// Try get from cache
			object cacheGet = this._searchContext.CachingEnvironment?.MemCacheManager?.GetData(cacheKey, null);

			// A miss or an entry of another type falls through to reading from disk. Without a
			// caching environment or cache manager, cacheGet is null and the disk is always read.
			if (cacheGet is ReadPageStructureInformation result)
			{
				// Okay, done
				return result;
			}
		}

		// Aggregate all components from all article layouts
		//this is the result we store into cache too
		//I know, it's ugly... but better than no caching at all :'(
		var resultAll = new List<PageStructureModel>();

		var searchHelper = new FolderScopeSearchHelper(this._searchContext);
		// GlobalFirst sets the order of the result: structures of global layouts come before the
		// others.
		var allLayouts = searchHelper.GetFolders(FolderKind.Layouts, FolderSortOrder.GlobalFirst);
		foreach (var layoutFolder in allLayouts.Folders)
		{
			// Null folder lists and folders that don't exist contribute nothing instead of
			// throwing.
			var folders = layoutFolder?.Folders?.SelectMany(f => f.Exists ? f.GetDirectories() : Array.Empty<DirectoryInfo>());
			foreach (var folder in (folders ?? Array.Empty<DirectoryInfo>()))
			{
				// Only layouts with a "new/pages" subfolder contribute. Each direct subdirectory
				// of it is one candidate page structure.
				DirectoryInfo pdi = folder.CombineDirectory("new", "pages");
				if (pdi != null && pdi.Exists)
				{
					//extend all
					DirectoryInfo[] pageStructureFoldersOfLayout = pdi.GetDirectories();
					// allowCache is passed on, so a non-cached read also skips the per-folder
					// cache entries and leaves them unchanged.
					this.coreProcessPageStructureFolders(pageStructureFoldersOfLayout, resultAll, allowCache);
				}
			}
		}

		var oneResult = new ReadPageStructureInformation { PageStructures = resultAll.ToArray() };

		// An empty list is cached as well, so a context with no layouts is not searched again
		// while the entry lasts.
		if (allowCache == true)
		{
			this._searchContext.CachingEnvironment?.MemCacheManager?.SetData(cacheKey, oneResult);
		}

		return oneResult;
	}

	private void coreProcessPageStructureFolders(
		IEnumerable<DirectoryInfo>? pageStructureFolders,
		ICollection<PageStructureModel> resultAll,
		bool allowCache)
	{
		if (pageStructureFolders == null)
		{
			return;
		}

		foreach (DirectoryInfo oneFolder in pageStructureFolders)
		{
			PageStructureModel oneStructure = this.processOneFolder(oneFolder, allowCache);
			if (oneStructure != null)
			{
				resultAll.Add(oneStructure);
			}
		}
	}

	/// <summary>
	/// Reads one page structure and sets <see cref="PageStructureModel.ReadFromJsonFilePath"/>.
	/// </summary>
	/// <param name="pageStructureFolder"></param>
	/// <returns></returns>
	private PageStructureModel? processOneFolder(
		DirectoryInfo pageStructureFolder,
		bool allowCache)
	{
		// The prefix keeps per-folder entries apart from the aggregated entry, which is keyed by
		// the search context.
		string cacheKey = PageStructureFileCacheKeyPrefix + MemCacheHelper.MakeKey("processOneFolder", pageStructureFolder);

		if (allowCache == true)
		{
			// Try get from cache
			object cacheGet = this._searchContext.CachingEnvironment?.MemCacheManager?.GetData(cacheKey, null);
			if (cacheGet is PageStructureModel result)
			{
				// Okay, done
				return result;
			}
		}

		DirectoryInfo pdi = pageStructureFolder;
		FileInfo? structureFile = pdi.CombineFile("structure.json");

		// A folder without structure.json yields null and nothing is cached, so it is checked
		// again on the next read.
		if (structureFile == null || structureFile.Exists == false)
		{
			//no
			return null;
		}

		string json = File.ReadAllText(structureFile.FullName);
		var oneStructure = JsonReadProtector.Protect(structureFile, json, () =>
		{
			var serializerSettings = new JsonSerializerSettings();
			serializerSettings.Converters.Add(new VersionConverter());

			return JsonConvert.DeserializeObject<PageStructureModel>(json);
		});

		// A failed or empty deserialization is not cached either.
		if (oneStructure == null)
		{
			return null;
		}

		// These three values are set after deserialization, so they always override whatever the
		// JSON holds for them.
		oneStructure.ReadFromJsonFilePath = structureFile.FullName;

		FileInfo? previewFile = checkGetPreviewImageFilePath(pageStructureFolder);
		oneStructure.PreviewImageFilePath = previewFile != null && previewFile.Exists ? previewFile.FullName : null;
		// The display name comes from the folder name, not from the JSON.
		oneStructure.Name = extractName(pageStructureFolder.Name);

		if (allowCache == true)
		{
			this._searchContext.CachingEnvironment?.MemCacheManager?.SetData(cacheKey, oneStructure);
		}

		return oneStructure;
	}

	/// <summary>
	/// Checks for preview.{ext} file within the given folder.
	/// </summary>
	/// <param name="folderPath"></param>
	/// <returns>Found file or <c>null</c>.</returns>
	private static FileInfo? checkGetPreviewImageFilePath(DirectoryInfo folderPath)
	{
		// Extensions are compared case-insensitively, so "preview.PNG" matches and "preview.txt"
		// is skipped.
		var imageExtensions = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
		{
			".png", ".svg", ".jpg", ".jpeg", ".gif", ".webp"
		};

		// If several preview images exist, the first one in Directory.GetFiles order is used, and
		// that order isn't guaranteed.
		string[] filePaths = Directory.GetFiles(folderPath.FullName, "preview.*");

		foreach (string filePath in filePaths)
		{
			if (imageExtensions.Contains(Path.GetExtension(filePath)))
			{
				// Okay, found

				return new FileInfo(filePath);
			}
		}

		return null;
	}

	/// <summary>
	/// Gets rid of optional <c>01-</c> prefix.
	/// </summary>
	/// <param name="input"></param>
	private static string extractName(string input)
	{
		// Strips leading digits and one following dash: "01-Home" → "Home", "-Home" → "Home",
		// "Home" stays. A name of only digits, such as "123", becomes empty.
		return Regex.Replace(input, @"^\d*-?", String.Empty);
	}
}
