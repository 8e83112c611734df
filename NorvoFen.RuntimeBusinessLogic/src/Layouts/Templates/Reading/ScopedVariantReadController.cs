/*
 * Lists the variants of a layout, or reports whether it has any. It does this by searching variant
 * folders, local first, and passing the result to LayoutSelectionController. Both methods fall
 * back to the context's layout when none is given, and they throw when neither exists.
 */
using System;
using System.Linq;
using NorvoFen.RuntimeBusinessLogic.Layouts.Core;
using NorvoFen.RuntimeBusinessLogic.Layouts.Scopes;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles.Downloading;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles.StylesReading;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles.StyleCompatibilityAdapters;
using NorvoFen.RuntimeBusinessLogic.Layouts.Variants;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Templates.Reading;

public sealed class ScopedVariantReadController
{
	private FolderScopeSearchContext _searchContext;

	public ScopedVariantReadController(FolderScopeSearchContext searchContext)
	{
		this._searchContext = searchContext;
	}

	/// <summary>
	/// Liest alle Varianten
	/// </summary>
	/// <remarks>
	/// Es gibt immer eine logische default-Variante, die allerdings auch auf Dateiebene gar nicht vorhanden sein kann.
	/// In diesem Fall bekommt man ein leeres Item zurück.
	/// </remarks>
	public LayoutVariant[] ReadAllVariants(Layout layout = null)
	{
		layout = layout ?? this._searchContext.Layout;
		if (layout == null)
		{
			throw new ArgumentNullException(nameof(layout));
		}

		// Binding the layout to a clone leaves the shared search context unchanged, so other
		// readers still see their own layout.
		var helper = new FolderScopeSearchHelper(this._searchContext.Clone().Set(layout));
		var searchResult = helper.GetFolders(FolderKind.Variants, FolderSortOrder.LocalFirst);
		var result = LayoutSelectionController.GetAllVariants(searchResult);

		return result.ToArray();
	}

	public bool HasAnyVariants(Layout layout = null)
	{
		layout = layout ?? this._searchContext.Layout;
		if (layout == null)
		{
			throw new ArgumentNullException(nameof(layout));
		}

		var helper = new FolderScopeSearchHelper(this._searchContext.Clone().Set(layout));
		var searchResult = helper.GetFolders(FolderKind.Variants, FolderSortOrder.LocalFirst);
		var has = LayoutSelectionController.HasAnyVariants(searchResult);

		return has;
	}
}
