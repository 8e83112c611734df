using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading;
using ZetaShortPaths;
using Ralvenor.VoyagerLibrary.Data.Caching;
using NorvoFen.RuntimeBase.Caching;
using NorvoFen.RuntimeBusinessLogic.Layouts.Scopes;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles.Downloading;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles.StyleCompatibilityAdapters;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles.StylesReading;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Categories;
using NorvoFen.RuntimeBusinessLogic.Properties;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Grouping;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles;

/// <summary>Class WebStyleManager</summary>
/// <seealso cref="WebManagerBase"/>
public class WebStyleManager : WebManagerBase
{
	private readonly WebStyleManagerContext _context;

	private readonly StylesReadFromScopeFilesProvider _currentArticleStyleReadProvider;

	private readonly ArticleGroupsReadFromScopedFilesProvider _currentArticleGroupReadProvider;

	private WebStyleRootCategoryCollection? _categories;

	public const string WildCard = "*";

	/// <summary>
	/// Standard-Kategoriename für Stylezuordnung.
	/// </summary>
	public static string StandardCategoryName => Resources.Str_WebStyleManager_StandardCategoryName;

	/// <summary>
	/// Alles Kategoriename für Stylezuordnung.
	/// </summary>
	public static string AllCategoryName => Resources.Str_WebStyleManager_AllCategoryName;

	/// <summary>Eine Instanz von WebStyleManager.</summary>
	/// <param name="context">Der Kontext.</param>
	public WebStyleManager(WebStyleManagerContext context) : base(context.WebProject ?? throw new Exception("Webprojekt ist NULL."))
	{
		_context = context;
		_currentArticleStyleReadProvider = new StylesReadFromScopeFilesProvider();
		_currentArticleStyleReadProvider.Initialize(context.SearchContext ?? throw new Exception("Suchkontext ist NULL"), context.WidgetDownloader);

		_currentArticleGroupReadProvider = new ArticleGroupsReadFromScopedFilesProvider();
		_currentArticleGroupReadProvider.Initialize(context.SearchContext);
	}

	/// <summary>
	/// Ruft die Artikelstil-Kategorien ab.
	/// </summary>
	public WebStyleRootCategoryCollection GetCategories(CancellationToken cancellationToken = default)
	{
		// The categories are loaded only once per manager; later calls return the cached list
		// until SetCategories replaces its content.
		if (_categories == null)
		{
			_categories = [];
			var scopedFolders =
				new FolderScopeSearchHelper(
						_context.SearchContext ?? throw new Exception("Suchkontext ist NULL."))
					.GetFolders(FolderKind.Widgets, FolderSortOrder.LocalFirst);
			var folders = scopedFolders.Folders;
			for (var scopedFolderIndex = 0;
			     scopedFolderIndex < folders.Length;
			     scopedFolderIndex++)
			{
				var folder = folders[scopedFolderIndex];
				// Cancelling can leave _categories partly filled, and the next call returns that
				// partial list without loading again.
				cancellationToken.ThrowIfCancellationRequested();
				var categories = new WebStyleRootCategoryCollection();
				List<FileInfo>? foundCategoriesFiles =
					folder?.Folders?.Select(f =>
							f.CombineFile("categories.json"))
						.Where(f => f is { Exists: true })
						.ToList() ?? [];
				if (foundCategoriesFiles.Any())
				{
					// Only the first existing categories.json inside each scoped folder is read;
					// others in the same scope are ignored.
					var categoriesFilePath = foundCategoriesFiles.First();
					categories.LoadFromJsonFile(categoriesFilePath);
					categories.ForEach(cat =>
					{
						cat.LoadedFromJsonFilePath = categoriesFilePath;
						cat.Scope = folder?.Scope ??
						            FolderScope.Global;
						// Each category keeps the file's version so SetCategories can write it
						// back with the same version.
						cat.Version = categories.Version;
					});

					_categories.AddRange(categories);
				}
			}
		}

		// OrderPosition is reset from the list index on every call, so it always follows the
		// current list order, including after SetCategories.
		for (var i = 0; i < _categories.Count; i++)
		{
			_categories[i].OrderPosition = i;
		}

		return _categories;
	}

	/// <summary>
	/// Legt die Artikelstil-Kategorien fest.
	/// </summary>
	/// <param name="categories">Die Kategorien.</param>
	public void SetCategories(IEnumerable<WebStyleRootCategory> categories)
	{
		// GetCategories is called first so _categories is never null; this may read the files only
		// to clear them right away.
		var newCategories = categories.ToList();
		_categories = GetCategories();
		_categories.Clear();
		_categories.AddRange(newCategories);
		IEnumerable<WebStyleRootCategoryCollectionExtensions.ScopeInfo>? scopeInfos =
			_categories.GetScopeInfos(_context.SearchContext ?? throw new Exception("Suchkontext ist NULL."));
		// One categories file is written per scope, holding only that scope's categories and
		// version.
		foreach (WebStyleRootCategoryCollectionExtensions.ScopeInfo scopeInfo in scopeInfos)
		{
			WebStyleRootCategoryCollection cats =
				new(scopeInfo.Categories)
					{
						Version = scopeInfo.Version
					};
			cats.StoreToJsonFile(scopeInfo.JsonFilePath);
		}
	}

	/// <summary>
	/// Ruft einen Artikel-Stil aus den globalen Stilen ab, die von jedem
	/// Projekt verwendet werden können und legt ihn in den Caches ab/liest
	/// ihn aus den Caches.
	/// </summary>
	/// <param name="name">Der Name des Artikelstils.</param>
	/// <returns>
	/// Der gefundene WebArticleStyle oder NULL, falls er nicht gefunden wird.
	/// </returns>
	public WebArticleStyle? GetArticleStyleByNameCached(string name)
	{
		// The key holds project folder, search context and name, so the same style name in another
		// project or layout gets its own cache entry.
		string cacheKey =
			MemCacheHelper.MakeKey(WebProject.BaseFolderPath,
				_context.SearchContext?.MakeKeyPreferLayout(), name,
				nameof(GetArticleStyleByNameCached));

		if (_context.CachingEnvironment?.MemCacheManager?.GetData(cacheKey) is WebArticleStyle
			cachedStyle)
		{
			// A cached null is not told apart from a miss, so styles that are not found are looked
			// up again on every call.
			return cachedStyle;
		}

		var style = GetArticleStyleByName(name);

		_context.CachingEnvironment?.MemCacheManager?.SetData(cacheKey, style);

		return style;
	}

	/// <summary>
	/// Ruft einen ArtikelStil anhand des Namens ab.
	/// </summary>
	/// <param name="name">Name des gewünschten Stils.</param>
	/// <returns>
	/// Der gewünschte WebArticleStyle oder NULL falls er nicht gefunden
	/// werden kann.
	/// </returns>
	public WebArticleStyle? GetArticleStyleByName(string name) => _currentArticleStyleReadProvider.GetArticleStyleByName(name);

	/// <summary>
	/// Ruft eine ArtikelGruppe anhand des Namens ab.
	/// </summary>
	/// <param name="name">Name der gewünschten Gruppe.</param>
	/// <returns>
	/// Die gewünschte ArticleGroup oder NULL falls sie nicht gefunden
	/// werden kann.
	/// </returns>
	public ArticleGroup? GetArticleGroupByName(string name) => _currentArticleGroupReadProvider.GetArticleGroupByName(name);

	/// <summary>
	/// Ruft einen Artikelstil anhand der Metainfos ab.
	/// </summary>
	/// <param name="editorType">Der gewünschte Editortype.</param>
	/// <returns>
	/// Den gefundenen Artikelstil oder NULL falls kein passender Gefunden
	/// worden ist.
	/// </returns>
	public WebArticleStyle? GetArticleStyleByMetaInfo(ArticleEditorType editorType) => _currentArticleStyleReadProvider.GetArticleStyleByMetaInfo(editorType);

	/// <summary>
	/// Testet, ob ein ArtikelStil verwendet wird.
	/// Gibt WAHR zurück, falls er benutzt wird.
	/// </summary>
	/// <param name="styleName">Art des Artikels.</param>
	/// <returns>
	/// WAHR, falls der Artikelstil verwendet wird, ansonsten FALSCH.
	/// </returns>
	public bool IsArticleStyleUsed(string styleName)
	{
		if (string.IsNullOrEmpty(styleName))
		{
			return false;
		}

		// Without a DataQuerier, ExecuteValue is skipped, the null converts to 0, and the style
		// counts as unused.
		return
			Convert.ToInt32(WebProject.DataQuerier?.ExecuteValue(
				"SELECT COUNT(*) FROM [PageItem] WHERE [Style]=@Style",
				WebProject.DataQuerier.CreateParameterCollection(
					WebProject.DataQuerier.CreateParameter("@Style", styleName)),
				new DataCacheInformation("PageItem"))) > 0;
	}

	/// <summary>
	/// Testet, ob ein ArtikelStil in der Userwebsite wählbar ist.
	/// </summary>
	/// <param name="styleName">Art des Artikels.</param>
	/// <returns>
	/// WAHR, falls der Artikelstil in der Userwebsite benutzt werden kann, ansonsten
	/// FALSCH.
	/// </returns>
	public bool IsArticleStyleUserSelectable(string styleName) => _currentArticleStyleReadProvider.IsArticleStyleUserSelectable(styleName);

	/// <summary>Ruft alle Artikel-Stil-Namen ab.</summary>
	/// <returns>Alle Artikel-Stil-Namen.</returns>
	private string[] getAllArticleStyleNames(bool allowDuplicates = false) => _currentArticleStyleReadProvider.GetAllArticleStyleNames(allowDuplicates);

	/// <summary>Ruft alle Artikel-Gruppen-Namen ab.</summary>
	/// <returns>Alle Artikel-Gruppen-Namen.</returns>
	private string[] getAllArticleGroupNames(bool allowDuplicates = false) => _currentArticleGroupReadProvider.GetAllArticleGroupNames(allowDuplicates);

	/// <summary>Ruft alle Artikel-Gruppen ab.</summary>
	/// <returns>Alle Artikel-Gruppen.</returns>
	public IEnumerable<ArticleGroup> GetAllArticleGroups(bool allowDuplicates = false) => _currentArticleGroupReadProvider.GetAllArticleGroups(allowDuplicates);

	/// <summary>Ruft alle Artikel-Stiele ab.</summary>
	/// <param name="allowDuplicates">Optional, Duplikate erlauben?</param>
	/// <param name="wantRunLegacyInMemoryAdapter">Soll der Legacy-Adapter laufen oder nicht?</param>
	/// <returns>Alle ArticleStyle-Elemente.</returns>
	public IEnumerable<WebArticleStyle> GetAllArticleStyles(
		bool allowDuplicates = false,
		LegacyInMemoryAdapterBehavior wantRunLegacyInMemoryAdapter = LegacyInMemoryAdapterBehavior.Run)
	{
		return _currentArticleStyleReadProvider
			.GetAllArticleStyles(allowDuplicates, wantRunLegacyInMemoryAdapter);
	}

	/// <summary>Ruft die Artikel-Stiele anhand der Namen ab.</summary>
	/// <param name="names">Die Namen.</param>
	/// <param name="wantRunLegacyInMemoryAdapter">Soll der Legacy-Adapter laufen oder nicht?</param>
	/// <returns>Alle ArticleStyle-Elemente.</returns>
	public IEnumerable<WebArticleStyle> GetArticleStylesByNames(
		IEnumerable<string> names,
		LegacyInMemoryAdapterBehavior wantRunLegacyInMemoryAdapter = LegacyInMemoryAdapterBehavior.Run)
	{
		return _currentArticleStyleReadProvider
			.GetArticleStylesByNames(names, wantRunLegacyInMemoryAdapter);
	}

	/// <summary>Ruft alle verwendeten Artikel-Stiel-Bezeichnungen ab.</summary>
	/// <returns>Die Namen der Stile</returns>
	public string[] GetAllUsedStyleNames() =>
		WebProject.DataQuerier?.ExecuteTable(
				"SELECT DISTINCT ([Style]) FROM [PageItem]",
				new DataCacheInformation("PageItem"))
			?.AsEnumerable().Select(row => row.Field<string?>("Style")).Where(s => s != null)
			.Select(s => s!).ToArray() ?? [];

	/// <summary>
	/// Ruft alle Artikelstil-Namen ab, die in einer Website verwendet und
	/// für den Benutzer sichtbar sind.
	/// </summary>
	/// <returns>
	/// Ermittelt eine Liste mit allen verwendeten und für den Benutzer
	/// wählbaren
	/// </returns>
	public string[] GetAllUsedAndActiveStyleNames() =>
		WebProject.DataQuerier?.ExecuteTable(
				"SELECT DISTINCT ([Style]) FROM [PageItem] WHERE [Active]=$(true)",
				new DataCacheInformation("PageItem"))
			?.AsEnumerable().Select(row => row.Field<string?>("Style")).Where(s => s != null)
			.Select(s => s!).ToArray() ?? [];

	/// <summary>
	/// Die Methode GetValidArticleStylesIntelli kann anhand einer Liste der gültigen
	/// Artikelstile Kategoriekompatible Stile gefiltert in einem WebArticleStyle-Array
	/// zurückgeben. Standardmäßig wählt die Methode aber den angegebenen
	/// Kategorienamen aus. Wird die Kategorie leer angegeben, wird die Standardkategorie
	/// benutzt. Wird der Kategoriename hingegen auf WebStyleManager.StandardCategoryName angegeben,
	/// werden nur die Artikel der Standardkategorie zurck gegeben. Wird anstelle eines
	/// gültigen ArtikelStil-Arrays NULL angegeben, gibt die Methode eine Liste der
	/// anhand der Kategorie gewünschten Artikelstile zurück. Wird anstatt eines Kategorienamens
	/// WebStyleManager.AllCategoryName angegeben, werden alle Stile zurück gegeben.
	/// </summary>
	/// <param name="validStyleNames">Liste der Stilnamen inklusive Wildcards (*).</param>
	/// <param name="categoryName">Gültiger Kategorienamen.</param>
	/// <returns>
	/// Artikelstil-Array, welches die gefilterten Stile für die angegebene Kategorie
	/// enthält.
	/// </returns>
	public IEnumerable<WebArticleStyle> GetValidArticleStylesIntelli(
		string? categoryName, string[]? validStyleNames = null)
	{
		// A null or empty name list, or one holding the wildcard, means all style names are checked,
		// with duplicates removed.
		if ((validStyleNames == null) || (validStyleNames.Length <= 0) || validStyleNames.Contains(WildCard))
		{
			validStyleNames = getAllArticleStyleNames();
		}

		List<WebArticleStyle> styles = [];
		if (string.IsNullOrEmpty(categoryName))
		{
			categoryName = StandardCategoryName;
		}

		// Names are compared in lowercase invariant form, so the category match ignores case.
		categoryName = categoryName?.ToLowerInvariant();
		var allCat = AllCategoryName?.ToLowerInvariant();
		foreach (string s in validStyleNames)
		{
			var currentStyle = GetArticleStyleByName(s);
			if (currentStyle != null)
			{
				var cat = (currentStyle.ChildCategoryInternalName ?? string.Empty)
					.ToLowerInvariant();
				// The "all" category accepts every style; otherwise a style with no child category
				// matches only an empty category name, and an empty name was already replaced by
				// the standard category above.
				if ((categoryName == allCat) || (cat == categoryName))
				{
					styles.Add(currentStyle);
				}
			}
		}

		// Sorted by name without regard to case, so the result does not depend on the order of the
		// input names.
		styles.Sort((WebArticleStyle a, WebArticleStyle b) => a.Name.CompareNoCase(b.Name));

		return styles.ToArray();
	}

	/// <summary>
	/// Die Methode GetValidArticleGroupsIntelli kann anhand einer Liste der gültigen
	/// Artikelgruppen Kategoriekompatible Gruppen gefiltert in einem ArticleGroup-Array
	/// zurückgeben. Standardmäßig wählt die Methode aber den angegebenen
	/// Kategorienamen aus. Wird die Kategorie leer angegeben, wird die Standardkategorie
	/// benutzt. Wird der Kategoriename hingegen auf WebStyleManager.StandardCategoryName angegeben,
	/// werden nur die Gruppen der Standardkategorie zurck gegeben. Wird anstelle eines
	/// gültigen Gruppennamen-Arrays NULL angegeben, gibt die Methode eine Liste der
	/// anhand der Kategorie gewünschten Artikelgruppen zurück. Wird anstatt eines Kategorienamens
	/// WebStyleManager.AllCategoryName angegeben, werden alle Gruppen zurück gegeben.
	/// </summary>
	/// <param name="validStyleNames">Liste der Gruppennamen inklusive Wildcards (*).</param>
	/// <param name="categoryName">Gültiger Kategorienamen.</param>
	/// <returns>
	/// ArticleGroup-Array, welches die gefilterten Gruppen für die angegebene Kategorie
	/// enthält.
	/// </returns>
	public IEnumerable<ArticleGroup> GetValidArticleGroupsIntelli(
		string? categoryName, string[]? validStyleNames = null)
	{
		// Same filtering as for styles, but over article group names.
		if ((validStyleNames == null) || (validStyleNames.Length <= 0) || validStyleNames.Contains(WildCard))
		{
			validStyleNames = getAllArticleGroupNames();
		}

		List<ArticleGroup> styles = [];
		if (string.IsNullOrEmpty(categoryName))
		{
			categoryName = StandardCategoryName;
		}

		categoryName = categoryName?.ToLowerInvariant();
		var allCat = AllCategoryName?.ToLowerInvariant();
		foreach (string s in validStyleNames)
		{
			var currentStyle = GetArticleGroupByName(s);
			if (currentStyle != null)
			{
				var cat = (currentStyle.ChildCategoryInternalName ?? string.Empty)
					.ToLowerInvariant();
				if ((categoryName == allCat) || (cat == categoryName))
				{
					styles.Add(currentStyle);
				}
			}
		}

		styles.Sort((a, b) => a.Name.CompareNoCase(b.Name));

		return styles.ToArray();
	}
}
