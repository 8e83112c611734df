/*
 * Clears the explicit inline-editing flag on a copied article style, and flattens a style's field
 * definitions into one list. GetFieldDefinitionsDeepFlat starts the recursion with the model's
 * top-level definitions, or with none when the model or its list is null, and doGetDefinitions
 * walks each field's children.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Base;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles;

/// <summary>
/// Class WebArticleStyleExtensions
/// </summary>
public static class WebArticleStyleExtensions
{
	/// <summary>
	/// Adjust-Werte zurücksetzen für beim Kopieren eines Artikelstils.
	/// </summary>
	/// <param name="style">Das Artikelstilelement.</param>
	public static void AdjustValuesForCopied(this WebArticleStyle? style)
	{
		if (style != null)
		{
			style.IsExplicitInlineEditingStyle = false;
		}
	}

	public static List<WebStyleFieldDefinitionBase>? GetFieldDefinitionsDeepFlat(this IArticleStyleLike? model)
	{
		List<WebStyleFieldDefinitionBase> fieldDefinitions = [];
		doGetDefinitions(fieldDefinitions, model?.FieldDefinitions ?? []);
		// An empty result becomes null, so a null model and a model without fields both give null.
		if (!fieldDefinitions.Any())
		{
			return null;
		}

		return fieldDefinitions;
	}

	private static void doGetDefinitions(List<WebStyleFieldDefinitionBase> result, IEnumerable<WebStyleFieldDefinitionBase?> fields)
	{
		foreach (WebStyleFieldDefinitionBase? f in fields)
		{
			// Each field is added before its children, so field A with children B and C yields A,
			// B, C.
			result.Add(f);
			IList<WebStyleFieldDefinitionBase?> children = f.GetChildren();
			if (children.Any())
			{
				doGetDefinitions(result, children);
			}
		}
	}
}
