/*
 * ItemTemplateManager answers queries for the item templates of one article style.
 * ScopedTemplateContentReadController builds the template lists it queries. Item templates are
 * collected from every article style read for the search context. Text templates are merged from
 * the layout or its variant and then from the global shared layout, and the first template seen
 * with a given name wins. Both lists and the shared layout are cached in the context's mem cache,
 * and cached lists are returned as the same instance to every caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MoreLinq;
using NorvoFen.RuntimeBase.Caching;
using NorvoFen.RuntimeBase.Collections;
using NorvoFen.RuntimeBase.Images;
using NorvoFen.RuntimeBusinessLogic.Common;
using NorvoFen.RuntimeBusinessLogic.Layouts.Core;
using NorvoFen.RuntimeBusinessLogic.Layouts.Scopes;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles.Downloading;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles.StylesReading;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles.StyleCompatibilityAdapters;
using NorvoFen.RuntimeBusinessLogic.Layouts.Variants;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Properties;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Templates.Reading;

public sealed class ItemTemplateManager
{
    private ScopedTemplateContentReadController contentProvider;

    public ItemTemplateManager(ScopedTemplateContentReadController contentProvider)
    {
        this.contentProvider = contentProvider;
    }

    /// <summary>
    /// Thumbnails are loaded only when withThumbImage is true; otherwise both image properties stay
    /// null.
    /// </summary>
    public ItemTemplateName[] GetItemTemplateNames(string articleStyleName, bool withThumbImage)
    {
        var result = new List<ItemTemplateName>();
		foreach (var itemTemplate in contentProvider.ReadAllItemTemplates().Where(itemTemplate => itemTemplate.ArticleStyleName.EqualsNoCase(articleStyleName)))
		{
			// Only the first template for each file name is kept, compared case-insensitively; for
			// example, "Card" and "card" in the same style yield one entry.
			if (result.None(r => r.InternalName.EqualsNoCase(itemTemplate.FileNameNoExt)))
			{
				result.Add(new ItemTemplateName
				{
					InternalName = itemTemplate.FileNameNoExt,
					UIName = itemTemplate.UIName,
					ThumbBitmapImage = withThumbImage ? itemTemplate.GetThumbBitmapImage() : null,
					ThumbSvgImage = withThumbImage ? itemTemplate.GetThumbSvgImage() : null,
				});
			}
		}
        return result.ToArray();
    }

    public ItemTemplate GetItemTemplate(string internalName, string articleStyleName)
    {
		// Both names are compared case-insensitively, and null is returned when nothing matches.
		var result = contentProvider.ReadAllItemTemplates().FirstOrDefault(item => item.FileNameNoExt.EqualsNoCase(internalName) && item.ArticleStyleName.EqualsNoCase(articleStyleName));
        return result;
    }
}

public sealed class ItemTemplateName
{
	public string UIName
	{
		get;
		set;
	}

	public string InternalName
	{
		get;
		set;
	}

	public MemoryStreamBitmapImageHolder ThumbBitmapImage
	{
		get;
		set;
	}

	public MemoryStreamSvgImageHolder ThumbSvgImage
	{
		get;
		set;
	}

	/// <summary>
	/// Never returns null, because a missing UI name becomes an empty string.
	/// </summary>
	public override string ToString()
	{
		return this.UIName ?? string.Empty;
	}
}

public sealed class ScopedTemplateContentReadController
{
	private readonly FolderScopeSearchContext _searchContext;
	private readonly ISingleWidgetDownloadProcessImplementer _widgetDownloader;

	public ScopedTemplateContentReadController(FolderScopeSearchContext searchContext, ISingleWidgetDownloadProcessImplementer widgetDownloader)
	{
		// A context without a layout is rejected with an ArgumentNullException that names no
		// parameter.
		if (searchContext.Layout == null)
		{
			throw new ArgumentNullException();
		}
		_searchContext = searchContext;
		_widgetDownloader = widgetDownloader;
	}

	public IEnumerable<ItemTemplate> ReadAllItemTemplates()
	{
		var cacheKey = MemCacheHelper.MakeKey(_searchContext.MakeKeyPreferLayout(), "ItemTemplates");
		var cachedItems = _searchContext.CachingEnvironment?.MemCacheManager?.GetData(cacheKey, null) as List<ItemTemplate>;
		if (cachedItems != null)
		{
			return cachedItems;
		}

		var result = new List<ItemTemplate>();
		var styles = new StylesReadFromScopeFilesProvider().Initialize(_searchContext, _widgetDownloader);

		foreach (var articleStyle in styles.GetAllArticleStyles(false, LegacyInMemoryAdapterBehavior.Run))
		{
			// Templates from all styles are concatenated without removing duplicates;
			// GetItemTemplateNames removes them per style.
			result.AddRange(articleStyle.ItemTemplates);
		}

		_searchContext.CachingEnvironment?.MemCacheManager.SetData(cacheKey, result);

		return result;
	}

	public IEnumerable<TextTemplate> ReadAllTextTemplates()
	{
		var cacheKey = MemCacheHelper.MakeKey(_searchContext.MakeKeyPreferLayout(), "TextTemplate");
		var cachedItems = _searchContext.CachingEnvironment?.MemCacheManager.GetData(cacheKey, null) as List<TextTemplate>;
		if (cachedItems != null)
		{
			return cachedItems;
		}

		var result = new List<TextTemplate>();

		var layout = _searchContext.Layout;
		var variant = _searchContext.Variant;

		// The layout's own templates are read only when there is no variant; a variant receives
		// the layout to build its list.
		if (variant == null && layout != null)
		{
			foreach (var tt in layout.GetAsTextTemplates())
			{
				if (result.None(r => r.Name.EqualsNoCase(tt.Name)))
				{
					result.Add(tt);
				}
			}
		}

		if (variant != null)
		{
			foreach (var tt in variant.GetAsTextTemplates(layout))
			{
				if (result.None(r => r.Name.EqualsNoCase(tt.Name)))
				{
					result.Add(tt);
				}
			}
		}

		// The shared layout comes last, so it only fills in names still missing. For example, if
		// the layout defines "Footer" and the shared layout defines "Footer" and "Header", the
		// result is the layout's Footer plus the shared Header. When the shared folder is missing,
		// getSharedLayout throws and so does this method.
		var sharedLayout = getSharedLayout();
		if (sharedLayout != null)
		{
			foreach (var tt in sharedLayout.GetAsTextTemplates())
			{
				if (result.None(r => r.Name.EqualsNoCase(tt.Name)))
				{
					result.Add(tt);
				}
			}
		}

		_searchContext.CachingEnvironment?.MemCacheManager.SetData(cacheKey, result);

		return result;
	}

	private Layout getSharedLayout()
	{
		// The key is built from the global layouts folder only, so every context with the same
		// global folder shares one cached shared layout.
		var cacheKey = MemCacheHelper.MakeKey(this._searchContext.GlobalFolderEnvironment.FolderStorageManager.GlobalLayoutsFolder, "_Shared", "ScopedTemplateContentReadController.getSharedLayout");

		var cachedItems = _searchContext.CachingEnvironment?.MemCacheManager.GetData(cacheKey, null) as Layout;
		if (cachedItems != null)
		{
			return cachedItems;
		}

		var folder = this._searchContext.GlobalFolderEnvironment.FolderStorageManager.GlobalLayoutsFolder.CombineDirectory("_shared");
		if (folder.Exists)
		{
			var layout =
				new Layout(folder)
				{
					Scope = FolderScope.Global,
				};
			_searchContext.CachingEnvironment?.MemCacheManager.SetData(cacheKey, layout);
			return layout;
		}
		else
		{
			var ex = new ZpRuntimeBusinessLogicException(string.Format(NorvoFen.RuntimeBusinessLogic.Properties.Resources.LayoutNotFound, "_Shared"));
			// Each searched folder is stored in the exception's Data under a key numbered from 1;
			// only the global layouts folder is listed here.
			MoreEnumerable.ForEach(MoreEnumerable.Index(new[] { this._searchContext.GlobalFolderEnvironment.FolderStorageManager.GlobalLayoutsFolder }), f => ex.Data[$"Gesucht in Ordner {f.Key + 1}"] = f.Value.FullName);
			throw ex;
		}
	}
}
