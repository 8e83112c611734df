/*
 * Builds and caches the widget entries a user can pick for a project: article styles, article
 * groups and the categories derived from the styles, all read from the project's style manager.
 * Data is loaded once by syncFill and kept in the array fields; every read path waits up to 5000
 * ms on _allLoadedWait and then calls ensureFilled, which fills synchronously on the caller's
 * thread if no fill has finished. Refill clears the cache and fills again, either inline or on the
 * thread pool, and sets the wait handle when done. Queries then filter the cached arrays by search
 * term, area, name or root category.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using ZetaAsync;
using NorvoFen.RuntimeBase.Components;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBase.ThreadPooling;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Categories;
using NorvoFen.RuntimeBusinessLogic.Layouts.Templates.Files;
using NorvoFen.RuntimeBusinessLogic.Shop.Controllers.Primary;
using NorvoFen.RuntimeBusinessLogic.Shop.Infrastructure;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Grouping;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using ZetaShortPaths;
// ReSharper disable EntityFramework.NPlusOne.IncompleteDataQuery

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles.StylesCaching;

public class WidgetSelectionCacheManager
{
	#region Fields

	/// <summary>
	/// Project whose style manager supplies all cached data; syncFill does nothing while it is
	/// null, empty or has no data querier.
	/// </summary>
	private WebProject ber;
	/// <summary>
	/// Shop context built from the project in the constructor, used only to read the shop settings
	/// when a category is for the online shop.
	/// </summary>
	private readonly ShopContext _context;

	#endregion

	#region Properties

	private ArticleSelectCategoryInformation[] _allCategories;
	/// <summary>
	/// Gate that readers wait on; it starts unset, Refill replaces it with a new unset one, and it
	/// is set once a fill attempt ends.
	/// </summary>
	private ManualResetEventSlim _allLoadedWait;
	private WebStyleRootCategory[] _allRootStyleCategories;
	private ArticleSelectElementInformation[] _allStyles;
	private ArticleSelectElementInformation[] _allArticleGroups;
	private ArticleSelectElementInformation[] _allStylesWithDeprecated;

	/// <summary>
	/// True only after syncFill has assigned every array; ensureFilled uses it to decide whether to
	/// fill on the calling thread.
	/// </summary>
	private bool _hasFilled;
	/// <summary>
	/// Set while a fill runs so that a second Refill returns at once instead of starting another
	/// fill.
	/// </summary>
	private bool _insideFilling;

	#endregion

	#region Constructors

	/// <summary>
	/// Create new instance.
	/// </summary>
	public WidgetSelectionCacheManager(WebProject project)
	{
		ber = project;
		_context = ShopContext.FromProject(ber);
		_allLoadedWait = new ManualResetEventSlim(false);
	}

	#endregion

	#region Public interface

	/// <summary>
	/// Styles come without deprecated entries; with article groups requested, Union appends the
	/// groups and drops entries equal to one already yielded.
	/// </summary>
	public IEnumerable<ArticleSelectElementInformation> GetAllStyles(bool withArticleGroups, CancellationToken cancellationToken = default)
	{
		var result = getAllStyles(false, cancellationToken);

		if (withArticleGroups)
		{
			result = result.Union(getAllArticleGroups(cancellationToken));
		}

		return result;
	}

	public IEnumerable<ArticleSelectElementInformation> GetAllArticleGroupStyles(CancellationToken cancellationToken = default)
	{
		return getAllArticleGroups(cancellationToken);
	}

	/// <summary>
	/// Styles and article groups are filtered separately with the same match rule and then merged
	/// with Union, styles first.
	/// </summary>
	public IEnumerable<ArticleSelectElementInformation> GetAllStylesBySearchTerm(string searchTerm, string areaName, CancellationToken cancellationToken)
	{
		return getAllStyles(false, cancellationToken)
			.Where(style => isMatch(style, searchTerm, areaName))
			.Union(getAllArticleGroups(cancellationToken).Where(group => isMatch(group, searchTerm, areaName)));
	}

	/// <summary>
	/// A null entry never matches, because both tests fall back to false and the area check is
	/// skipped by the &amp;&amp; short-circuit. For a match the term must appear, ignoring case, in
	/// the UI name or the keywords, and the entry must also be allowed for the area.
	/// </summary>
	private static bool isMatch(ArticleSelectElementInformation selectInfo, string searchTerm, string areaName)
	{
		return ((selectInfo?.UIName.ContainsNoCase(searchTerm) ?? false) || (selectInfo?.FilterAndSearchKeywords.ContainsNoCase(searchTerm) ?? false)) && selectInfo.IsAllowedForArea(areaName);
	}

	private IEnumerable<ArticleSelectElementInformation> getAllStyles(bool includeDeprecated, CancellationToken cancellationToken)
	{
		ThreadingHelper.SafeWaitOne(_allLoadedWait, 5000);
		ensureFilled(cancellationToken);
		// A fill that never ran, for example for an empty project, leaves the arrays null, so
		// callers get an empty sequence instead.
		return (includeDeprecated ? _allStylesWithDeprecated : _allStyles) ?? [];
	}

	private IEnumerable<ArticleSelectElementInformation> getAllArticleGroups(CancellationToken cancellationToken)
	{
		ThreadingHelper.SafeWaitOne(_allLoadedWait, 5000);
		ensureFilled(cancellationToken);
		return _allArticleGroups ?? [];
	}

	public IEnumerable<ArticleSelectCategoryInformation> GetAllCategories(CancellationToken cancellationToken)
	{
		ThreadingHelper.SafeWaitOne(_allLoadedWait, 5000);
		ensureFilled(cancellationToken);
		return _allCategories ?? [];
	}

	/// <summary>
	/// Both null and empty names are rejected, with different exception types. Non-deprecated
	/// styles are searched before article groups, so a style wins when both share a name;
	/// comparison ignores case, and null is returned if neither matches.
	/// </summary>
	public ArticleSelectElementInformation GetStyleByName(string styleName, CancellationToken cancellationToken)
	{
		if (styleName == null)
		{
			throw new ArgumentNullException(nameof(styleName));
		}
		if (string.IsNullOrEmpty(styleName))
		{
			throw new ArgumentOutOfRangeException(nameof(styleName));
		}

		return getAllStyles(false, cancellationToken).FirstOrDefault(style => style?.Name.EqualsNoCase(styleName) ?? false) ?? getAllArticleGroups(cancellationToken).FirstOrDefault(style => style?.Name.EqualsNoCase(styleName) ?? false);
	}

	/// <summary>
	/// Readers that arrive while the fill is running block on the new unset handle for up to 5000
	/// ms. The finally blocks set it even when the fill throws or is cancelled, so waiters are
	/// released.
	/// </summary>
	public void Refill(bool sync = false, CancellationToken cancellationToken = default)
	{
		if (_insideFilling)
		{
			return;
		}

		_allLoadedWait = new ManualResetEventSlim(false);
		_hasFilled = false;

		_insideFilling = true;

		if (sync)
		{
			try
			{
				syncFill(cancellationToken);
			}
			finally
			{
				_allLoadedWait.SafeSet();
			}
		}
		else
		{
			ThreadPoolManager.Instance.QueueWorkItem("Refilling widget selection cache manager.", parameters =>
			{
				try
				{
					syncFill(cancellationToken);
				}
				finally
				{
					_allLoadedWait.SafeSet();
				}
			});
		}
	}

	#endregion

	#region Internal work

	#region fill collection

	/// <summary>
	/// Order matters: root categories are loaded first because addStyles and addArticleGroup look
	/// up UI names in them, and _allStyles must exist before the categories are derived from it.
	/// </summary>
	private void syncFill(CancellationToken cancellationToken)
	{
		if (ber == null || ber.IsEmpty || !ber.HasDataQuerier)
		{
			return;
		}

		cancellationToken.ThrowIfCancellationRequested();

		_insideFilling = true;
		using GenericDisposer engageOnInitOnlyFlag = new GenericDisposer(() => _insideFilling = false);
		{
			_allRootStyleCategories = doGetAllRootStyleCategories(ber, cancellationToken);
			// Two passes over the style manager: one keeps deprecated styles for callers that
			// allow them, the other drops them.
			_allStylesWithDeprecated = doGetAllStyles(ber, true, cancellationToken);
			_allStyles = doGetAllStyles(ber, false, cancellationToken);
			_allArticleGroups = doGetAllArticleGroups(ber, false, cancellationToken);
			_allCategories = doCreateCategories(
				allStyles: _allStyles,
				allRootStyleCategories: _allRootStyleCategories,
				cancellationToken: cancellationToken);
			_hasFilled = true;
		}
	}

	private static WebStyleRootCategory[] doGetAllRootStyleCategories(WebProject webProject, CancellationToken cancellationToken)
	{
		return webProject.StyleManager.GetCategories(cancellationToken).ToArray();
	}

	/// <summary>
	/// Produces one entry per distinct CategoryInternalName among the styles, compared
	/// case-sensitively. Its order position comes from the first root category whose child
	/// categories contain that name; otherwise it keeps its default.
	/// </summary>
	private static ArticleSelectCategoryInformation[] doCreateCategories(IEnumerable<ArticleSelectElementInformation> allStyles, WebStyleRootCategory[] allRootStyleCategories, CancellationToken cancellationToken)
	{
		List<ArticleSelectCategoryInformation> result = new List<ArticleSelectCategoryInformation>();
		foreach (ArticleSelectElementInformation style in allStyles)
		{
			cancellationToken.ThrowIfCancellationRequested();

			ArticleSelectCategoryInformation category = new ArticleSelectCategoryInformation
			{
				CategoryInternalName = style?.CategoryInternalName
			};
			if (result.FindIndex(x => x.CategoryInternalName == category.CategoryInternalName) < 0)
			{
				WebStyleChildCategory cat = null;
				foreach (WebStyleRootCategory rootStyleCategory in allRootStyleCategories)
				{
					cat = rootStyleCategory.ChildCategories.FirstOrDefault(cc => cc.InternalName == category.CategoryInternalName);
					if (cat != null)
					{
						break;
					}
				}

				if (cat != null)
				{
					category.OrderPosition = cat.OrderPosition;
				}
				result.Add(category);
			}
		}

		// Sorts by order position, then ordinal name; e.g. "b" at 2, "a" at 2 and "c" at 1 give c,
		// a, b.
		result.Sort((x, y) =>
		{
			int cmp = x.OrderPosition.CompareTo(y.OrderPosition);
			if (cmp != 0)
			{
				return cmp;
			}
			return string.CompareOrdinal(x.CategoryInternalName, y.CategoryInternalName);
		});
		return result.ToArray();
	}

	#endregion

	#region fill styles

	private ArticleSelectElementInformation[] doGetAllStyles(WebProject webProject, bool includeDeprecated, CancellationToken cancellationToken)
	{
		var result = new List<ArticleSelectElementInformation>();

		// A null style is never treated as deprecated, so it passes this filter.
		var styles = webProject.StyleManager.GetValidArticleStylesIntelli(WebStyleManager.AllCategoryName).Where(style => includeDeprecated || !(style?.IsDeprecated ?? false));

		addStyles(result, styles, cancellationToken);

		result.Sort((x, y) =>
		{
			int cmp = x.OrderPosition.CompareTo(y.OrderPosition);
			if (cmp != 0)
			{
				return cmp;
			}
			return string.CompareOrdinal(x.NameIntelligent, y.NameIntelligent);
		});
		return result.ToArray();
	}

	private void addStyles(ICollection<ArticleSelectElementInformation> result, IEnumerable<WebArticleStyle> styles, CancellationToken cancellationToken)
	{
		foreach (WebArticleStyle style in styles)
		{
			cancellationToken.ThrowIfCancellationRequested();

			// Only styles the license allows to be inserted become entries; the rest are skipped
			// silently.
			if (ArticleStyleHelper.HasSufficientLicenseToInsertStyle(style))
			{
				result.Add(new ArticleSelectElementInformation
				{
					OrderPosition = style?.OrderPosition ?? 0,
					Name = style?.Name,
					UIName = style?.UINameIntelligent,
					Description = style?.Description,
					FilterAndSearchKeywords = (style?.FilterAndSearchKeywords ?? string.Empty),
					Element = style,
					RootCategoryInternalName = style?.RootCategoryInternalName,
					RootCategoryUIName = getRootCategoryUIName(style?.RootCategoryInternalName),
					CategoryInternalName = style?.ChildCategoryInternalName,
					CategoryUIName = getChildCategoryUIName(style?.RootCategoryInternalName, style?.ChildCategoryInternalName)
				}.Recalculate());
			}
		}
	}

	#endregion

	#region fill article groups

	private ArticleSelectElementInformation[] doGetAllArticleGroups(WebProject webProject, bool includeDeprecated, CancellationToken cancellationToken)
	{
		var result = new List<ArticleSelectElementInformation>();

		// Unlike the style filter, this lambda dereferences each group, so the sequence must not
		// contain null.
		IEnumerable<ArticleGroup> articleGroups = webProject.StyleManager.GetValidArticleGroupsIntelli(WebStyleManager.AllCategoryName).Where(style => includeDeprecated || !style.IsDeprecated);

		addArticleGroup(result, articleGroups, cancellationToken);

		result.Sort((x, y) =>
		{
			int cmp = x.OrderPosition.CompareTo(y.OrderPosition);
			if (cmp != 0)
			{
				return cmp;
			}
			return string.CompareOrdinal(x.NameIntelligent, y.NameIntelligent);
		});
		return result.ToArray();
	}

	private void addArticleGroup(ICollection<ArticleSelectElementInformation> result, IEnumerable<ArticleGroup> articleGroups, CancellationToken cancellationToken)
	{
		foreach (ArticleGroup articleGroup in articleGroups)
		{
			cancellationToken.ThrowIfCancellationRequested();

			if (ArticleGroupHelper.HasSufficientLicenseToInsertArticleGroup(articleGroup))
			{
				result.Add(new ArticleSelectElementInformation
				{
					OrderPosition = articleGroup.OrderPosition,
					Name = articleGroup.Name,
					UIName = articleGroup.UINameIntelligent,
					FilterAndSearchKeywords = articleGroup.FilterAndSearchKeywords ?? string.Empty,
					Element = articleGroup,
					RootCategoryInternalName = articleGroup.RootCategoryInternalName,
					RootCategoryUIName = getRootCategoryUIName(articleGroup.RootCategoryInternalName),
					CategoryInternalName = articleGroup.ChildCategoryInternalName,
					CategoryUIName = getChildCategoryUIName(articleGroup.RootCategoryInternalName, articleGroup.ChildCategoryInternalName)
				}.Recalculate());
			}
		}
	}

	#endregion

	#region stuff

	/// <summary>
	/// Case-insensitive lookup among the cached root categories, falling back to the default name
	/// when nothing matches or nothing is cached yet.
	/// </summary>
	private string getRootCategoryUIName(string rootCategoryInternalName)
	{
		foreach (WebStyleRootCategory allRootStyleCategory in _allRootStyleCategories ?? [])
		{
			if (allRootStyleCategory.InternalName.EqualsNoCase(rootCategoryInternalName))
			{
				return allRootStyleCategory.UIName;
			}
		}
		return WebStyleRootCategory.DefaultName;
	}

	private string getChildCategoryUIName(string rootCategoryInternalName, string childCategoryInternalName)
	{
		WebStyleRootCategory category = null;

		// The loop keeps overwriting, so if several root categories match, the last one is
		// searched for the child.
		foreach (WebStyleRootCategory rootStyleCategory in (_allRootStyleCategories ?? []).Where(allRootStyleCategory => allRootStyleCategory.InternalName.EqualsNoCase(rootCategoryInternalName)))
		{
			category = rootStyleCategory;
		}

		if (category != null)
		{
			foreach (WebStyleChildCategory childCategory in category.ChildCategories)
			{
				if (childCategory.InternalName.EqualsNoCase(childCategoryInternalName))
				{
					return childCategory.UIName;
				}
			}
		}

		return WebStyleChildCategory.DefaultName;
	}

	/// <summary>
	/// Fills on the calling thread when no fill has finished, even if the wait timed out while a
	/// background fill was still running.
	/// </summary>
	private void ensureFilled(CancellationToken cancellationToken)
	{
		ThreadingHelper.SafeWaitOne(_allLoadedWait, 5000);

		if (!_hasFilled)
		{
			syncFill(cancellationToken);
			_allLoadedWait.SafeSet();
		}
	}

	/// <summary>
	/// An entry belongs to the category when its root name equals the category's internal name
	/// (ordinal). An entry with no root name also belongs when the category is the default one.
	/// </summary>
	public IEnumerable<ArticleSelectElementInformation> GetStylesForRootCategory(WebStyleRootCategory rootCategory, CancellationToken cancellationToken)
	{
		if (rootCategory == null)
		{
			return [];
		}

		ThreadingHelper.SafeWaitOne(_allLoadedWait, 5000);
		ensureFilled(cancellationToken);

		IEnumerable<ArticleSelectElementInformation> result = getAllStyles(false, cancellationToken).Where(ei => ei?.RootCategoryInternalName == rootCategory.InternalName || string.IsNullOrEmpty(ei?.RootCategoryInternalName) && rootCategory.IsDefaultCategory);
		result = result.Union(getAllArticleGroups(cancellationToken).Where(ei => ei?.RootCategoryInternalName == rootCategory.InternalName || string.IsNullOrEmpty(ei?.RootCategoryInternalName) && rootCategory.IsDefaultCategory));
		// The fallback category also collects entries whose root name matches none of the cached
		// root categories; when no categories are cached, nothing is added.
		if (rootCategory.IsFallbackForWidgetsWithNonExistingCategory)
		{
			result = result.Union(getAllStyles(false, cancellationToken).Where(ei => _allRootStyleCategories?.All(rc => ei?.RootCategoryInternalName != rc.InternalName) ?? false)).Union(getAllArticleGroups(cancellationToken).Where(ei => _allRootStyleCategories?.All(rc => ei?.RootCategoryInternalName != rc.InternalName) ?? false));
		}

		return result;
	}

	public IEnumerable<WebStyleRootCategory> GetAllRootStyleCategories(CancellationToken cancellationToken)
	{
		ThreadingHelper.SafeWaitOne(_allLoadedWait, 5000);
		ensureFilled(cancellationToken);
		return _allRootStyleCategories ?? [];
	}

	/// <summary>
	/// rootCategory must not be null. Online-shop categories are rejected while the shop is off. A
	/// first name of "*" means every style is valid, and a null list means none is. Otherwise the
	/// result is true if any listed name resolves to an entry in this root category; GetStyleByName
	/// throws on null or empty names in the list.
	/// </summary>
	public bool HasValidArticleStylesInRootCategory(WebStyleRootCategory rootCategory, IList<string> validArticleStyleNames, CancellationToken cancellationToken)
	{
		if (rootCategory.IsForOnlineShop && !new ShopSettingsController(_context).WantOnlineShop)
		{
			return false;
		}
		
		if (validArticleStyleNames?.FirstOrDefault() == "*")
		{
			return true;
		}

		if (validArticleStyleNames == null)
		{
			return false;
		}
		return validArticleStyleNames.Select(x => GetStyleByName(x, cancellationToken)).Any(articleStyle => articleStyle != null && articleStyle.RootCategoryInternalName == rootCategory.InternalName);
	}

	private IEnumerable<string> GetAllAllowedArticleStyleNamesForArea(string areaName, bool allowDeprecated, CancellationToken cancellationToken)
	{
		return getAllStyles(allowDeprecated, cancellationToken).Where(articleStyle => articleStyle.IsAllowedForArea(areaName)).Select(articleStyle => articleStyle.Name).ToArray();
	}

	/// <summary>
	/// Returns the area's style names from the page template first, then every cached style name
	/// allowed for the beautified area name. Duplicates are kept, so a template listing ["A"] with
	/// allowed ["A", "B"] gives ["A", "A", "B"].
	/// </summary>
	public string[] GetArticleStyleNamesAllowedForPageInArea(WebPage page, string areaName, bool allowDeprecated, CancellationToken cancellationToken)
	{
		// The area is matched by its exact name; a missing template or area yields an empty list.
		string[] validArticleStyles = (PageTemplateFileManager.GetPageTemplateInfo(page)?.AreaInfos?.FirstOrDefault(i => i.Name == areaName)?.ValidArticleStyles.ToArray() ?? []);
		var result = new List<string>();
		if (validArticleStyles.Length != 0)
		{
			result.AddRange(validArticleStyles);
		}

		string beautifiedArea = WebArticle.BeautifyAreaName(areaName);
		IEnumerable<string> additionalWidgets = GetAllAllowedArticleStyleNamesForArea(beautifiedArea, allowDeprecated, cancellationToken);

		result.AddRange(additionalWidgets);
		return result.ToArray();
	}

	#endregion stuff

	#endregion
}
