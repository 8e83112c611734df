/*
 * Deletes an article style from a normal project when the widgets project has a style of the same
 * name with matching fields. DeleteSimilarStyles walks the project's article styles, and isSimilar
 * looks up the namesake in the widgets project. areStylesSimilar then compares the two flattened
 * field lists, skipping style groups and lines. Two fields match when their types agree, with the
 * two image-select kinds counted as one type. They must also share a name, display name or
 * NameIntelligent, ignoring case.
 */
using System;
using System.Collections.Generic;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Articles;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Webbing.Styles;
using NorvoFen.RuntimeBusinessLogic.Webbing.Styles.FieldDefinitions;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Upgrading
{
	internal sealed class SimilarArticleStylesDeleter
	{
		public SimilarArticleStylesDeleter(WebProject project, WebProject widgetsProject)
		{
			this._project = project;
			this._widgetsProject = widgetsProject;
		}

		/// <summary>
		/// Returns how many styles were deleted. For a widget project nothing is examined and the
		/// result is 0.
		/// </summary>
		public int DeleteSimilarStyles()
		{
			int num = 0;
			if (!this._project.IsWidgetWebProject)
			{
				// Each style is deleted as soon as it matches, with its own Delete call.
				WebArticleStyle[] allArticleStyles = this._project.StyleManager.GetAllArticleStyles(WebStyleVisibilityKind.All, WebStyleLookupKind.DirectOnly);
				for (int i = 0; i < allArticleStyles.Length; i++)
				{
					WebArticleStyle webArticleStyle = allArticleStyles[i];
					if (this.isSimilar(webArticleStyle))
					{
						webArticleStyle.Delete(OutputInformation.All);
						num++;
					}
				}
			}
			return num;
		}

		private bool isSimilar(WebStyleBase style)
		{
			// Styles are paired by name lookup in the widgets project. A style with no namesake
			// there is kept.
			WebArticleStyle articleStyleByName = this._widgetsProject.StyleManager.GetArticleStyleByName(style.Name, WebStyleLookupKind.DirectOnly);
			return articleStyleByName != null && SimilarArticleStylesDeleter.areStylesSimilar(style, articleStyleByName);
		}

		private static bool areStylesSimilar(WebStyleBase style, WebStyleBase widgetStyle)
		{
			WebStyleFieldDefinitionBase[] fieldDefinitionsAllFlat = style.GetFieldDefinitionsAllFlat();
			WebStyleFieldDefinitionBase[] fieldDefinitionsAllFlat2 = widgetStyle.GetFieldDefinitionsAllFlat();
			// Counts are compared first as a quick rejection. For example, a style with 3 counted
			// fields cannot match a widget style with 4, whatever the fields are called.
			if (SimilarArticleStylesDeleter.getLengthIgnoringCertainFields(fieldDefinitionsAllFlat) != SimilarArticleStylesDeleter.getLengthIgnoringCertainFields(fieldDefinitionsAllFlat2))
			{
				return false;
			}
			WebStyleFieldDefinitionBase[] array = fieldDefinitionsAllFlat;
			for (int i = 0; i < array.Length; i++)
			{
				WebStyleFieldDefinitionBase webStyleFieldDefinitionBase = array[i];
				// Ignored fields are skipped here as they are in the count, so groups and lines
				// may differ freely between the two styles.
				if (!SimilarArticleStylesDeleter.wantIgnoreField(webStyleFieldDefinitionBase.FieldType) && !SimilarArticleStylesDeleter.hasSimilarWidgetFieldDefinition(webStyleFieldDefinitionBase, widgetStyle))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// StyleGroup and Line entries are left out of both the count and the matching.
		/// </summary>
		private static bool wantIgnoreField(StyleFieldType fieldType)
		{
			return fieldType == StyleFieldType.StyleGroup || fieldType == StyleFieldType.Line;
		}

		private static int getLengthIgnoringCertainFields(IEnumerable<WebStyleFieldDefinitionBase> defs)
		{
			int num = 0;
			foreach (WebStyleFieldDefinitionBase current in defs)
			{
				if (!SimilarArticleStylesDeleter.wantIgnoreField(current.FieldType))
				{
					num++;
				}
			}
			return num;
		}

		private static bool hasSimilarWidgetFieldDefinition(WebStyleFieldDefinitionBase fieldDefinition, WebStyleBase widgetStyle)
		{
			// The widget style's flat field list is fetched again for every project field checked.
			WebStyleFieldDefinitionBase[] fieldDefinitionsAllFlat = widgetStyle.GetFieldDefinitionsAllFlat();
			for (int i = 0; i < fieldDefinitionsAllFlat.Length; i++)
			{
				WebStyleFieldDefinitionBase def = fieldDefinitionsAllFlat[i];
				if (SimilarArticleStylesDeleter.isDefinitionSimilar(fieldDefinition, def))
				{
					return true;
				}
			}
			return false;
		}

		private static bool isDefinitionSimilar(WebStyleFieldDefinitionBase def, WebStyleFieldDefinitionBase widgetDef)
		{
			// Example: an ImageSelect field named Logo matches an ImageSelectExtended field named
			// logo, because the names agree ignoring case. Agreement on either of the other two
			// name pairs would do as well.
			return SimilarArticleStylesDeleter.isSimilarType(def.FieldType, widgetDef.FieldType) && (string.Compare(def.Name, widgetDef.Name, StringComparison.InvariantCultureIgnoreCase) == 0 || string.Compare(def.DisplayName, widgetDef.DisplayName, StringComparison.InvariantCultureIgnoreCase) == 0 || string.Compare(def.NameIntelligent, widgetDef.NameIntelligent, StringComparison.InvariantCultureIgnoreCase) == 0);
		}

		private static bool isSimilarType(StyleFieldType type1, StyleFieldType type2)
		{
			// The check is symmetric, so either argument order gives the same answer.
			return type1 == type2 || ((type1 == StyleFieldType.ImageSelect || type1 == StyleFieldType.ImageSelectExtended) && (type2 == StyleFieldType.ImageSelect || type2 == StyleFieldType.ImageSelectExtended));
		}

		private readonly WebProject _project;

		private readonly WebProject _widgetsProject;
	}
}
