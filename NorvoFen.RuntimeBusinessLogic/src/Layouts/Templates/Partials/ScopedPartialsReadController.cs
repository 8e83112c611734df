/*
 * Reads include files ("partials") as text. It looks first in the partials folder of the current
 * article's style, then in the layout's partials folder, then in injected layout folders, local
 * ones first. Results are cached at two levels: ReadRelativeFilePath uses the project's mem cache,
 * and the core method uses the search context's caching environment. A miss either throws or
 * returns an empty Partial, and that empty Partial is cached at both levels.
 */
using System;
using System.IO;
using System.Linq;
using MoreLinq;
using NorvoFen.RuntimeBase.Caching;
using NorvoFen.RuntimeBusinessLogic.Common;
using NorvoFen.RuntimeBusinessLogic.Layouts.Core;
using NorvoFen.RuntimeBusinessLogic.Layouts.Scopes;
using NorvoFen.RuntimeBusinessLogic.Properties;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Templates.Partials;

public sealed class ScopedPartialsReadController
{
	private FolderScopeSearchContext _searchContext;

	public ScopedPartialsReadController(FolderScopeSearchContext searchContext)
	{
		this._searchContext = searchContext;
	}

	/// <summary>
	/// Cached per project, keyed by the path, the layout folder and the article; a null layout
	/// falls back to the layout the context holds, so each context layout gets its own entry.
	/// </summary>
	public Partial ReadRelativeFilePath(string includeRelativeFilePath, Layout layout = null, bool throwIfNotFound = true)
	{
		// Article ID 0 stands for "no article". The throwIfNotFound flag is not part of the key,
		// so after an empty Partial is cached, a later call with the flag set gets that empty
		// Partial instead of an exception.
		var cacheKey = MemCacheHelper.MakeKey(nameof(ScopedPartialsReadController), "ReadRelativeFilePath", includeRelativeFilePath, (layout ?? this._searchContext.Layout)?.BaseFolderPath.FullName, this._searchContext.Article?.ID ?? 0);
		var cachedPartial = _searchContext.WebProject?.Context?.CachingEnvironment?.MemCacheManager?.GetData(cacheKey, null) as Partial;
		if (cachedPartial != null)
		{
			return cachedPartial;
		}
		var partial = this.coreReadRelativeFilePath(includeRelativeFilePath, layout, throwIfNotFound);
		// An exception from the core call skips this line, so a missing file with throwIfNotFound
		// set is never cached.
		_searchContext.WebProject?.Context?.CachingEnvironment?.MemCacheManager?.SetData(cacheKey, partial);
		return partial;
	}
	
	private Partial coreReadRelativeFilePath(string includeRelativeFilePath, Layout layout = null, bool throwIfNotFound = true)
	{
		if (string.IsNullOrEmpty(includeRelativeFilePath))
		{
			// An empty string is rejected here as well as null.
			throw new ArgumentNullException(nameof(includeRelativeFilePath));
		}

		// The inner cache key and the file lookups use this normalized path, while the outer key
		// in ReadRelativeFilePath uses the raw string.
		includeRelativeFilePath = includeRelativeFilePath.ConvertForwardSlashsToBackSlashs();
		layout = layout ?? this._searchContext.Layout;
		if (layout == null)
		{
			throw new ArgumentNullException(nameof(layout));
		}

		var cacheKey = MemCacheHelper.MakeKey(layout.BaseFolderPath, "ReadRelativeFilePath", includeRelativeFilePath, this._searchContext.Article?.ID ?? 0);
		var cachedPartial = _searchContext.CachingEnvironment?.MemCacheManager?.GetData(cacheKey, null) as Partial;
		if (cachedPartial != null)
		{
			return cachedPartial;
		}

		// A style-level partial takes precedence over the layout's partial with the same relative
		// path.
		if (this._searchContext.Article != null)
		{
			var style = _searchContext.WebProject?.StyleManager.GetArticleStyleByName(this._searchContext.Article.StyleName);
			if (style != null)
			{
				var file = style.LoadedFromJsonFolderPath.CombineFile("partials", includeRelativeFilePath);
				if (file != null && file.Exists)
				{
					var result =
						new Partial()
						{
							FilePath = file.FullName,
							FileName = file.Name,
							Text = file.ReadAllText(),
						};
					_searchContext.CachingEnvironment?.MemCacheManager?.SetData(cacheKey, result);
					return result;
				}
			}
		}

		{
			var file = layout.PartialsFolderPath.CombineFile(includeRelativeFilePath);
			if (file != null && file.Exists)
			{
				var result =
					new Partial()
					{
						FilePath = file.FullName,
						FileName = file.Name,
						Text = file.ReadAllText(),
					};
				_searchContext.CachingEnvironment?.MemCacheManager?.SetData(cacheKey, result);
				return result;
			}
		}

		// The context is cloned before the resolved layout is bound, so the shared context keeps
		// its own layout. With LocalFirst ordering, the first existing file in the most local
		// folder wins. Null folder entries contribute an empty array.
		foreach (var folderInfo in new FolderScopeSearchHelper(this._searchContext.Clone().Set(layout)).GetFolders(FolderKind.InjectedLayout, FolderSortOrder.LocalFirst).Folders.SelectMany(f => f?.Folders ?? Array.Empty<DirectoryInfo>()))
		{
			var injectedLayout = new Layout(folderInfo);
			var file = injectedLayout.PartialsFolderPath.CombineFile(includeRelativeFilePath);
			if (file != null && file.Exists)
			{
				var result =
					new Partial()
					{
						FilePath = file.FullName,
						FileName = file.Name,
						Text = file.ReadAllText(),
					};
				_searchContext.CachingEnvironment?.MemCacheManager?.SetData(cacheKey, result);
				return result;
			}
		}

		if (throwIfNotFound)
		{
			// The relative path is also stored in the exception's Data under "Relative file path".
			throw new ZpRuntimeBusinessLogicException("Include-Datei „" + includeRelativeFilePath + "“ ist nicht vorhanden.")
			{
				Data =
				{
					{ "Relative file path", includeRelativeFilePath },
				},
			};
		}
		// The empty result has Text set to an empty string, while FileName and FilePath stay null.
		var resultEmpty = new Partial() { Text = string.Empty };
		_searchContext.CachingEnvironment?.MemCacheManager?.SetData(cacheKey, resultEmpty);
		return resultEmpty;
	}
}
