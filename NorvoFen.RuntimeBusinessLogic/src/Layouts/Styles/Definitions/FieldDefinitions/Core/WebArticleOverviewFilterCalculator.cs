/*
 * Turns an article overview field's settings into SQL for the [PageItem] table: a filter, a sort
 * and a complete SELECT. The settings are read from a shared dictionary under keys formed from the
 * field definition's name plus a suffix. GetFullSqlCode joins the results of GetSqlFilterCode,
 * GetSqlSortCode and the Count setting. UseCustomSqlFilterAndSort decides whether the stored
 * SqlFilter and SqlSort text is used as it is or whether clauses are built from dates, area and
 * pages. The constructor keeps the dictionary itself, so ResetExtendedFieldDefinitions changes the
 * caller's data.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Base;
using NorvoFen.RuntimeBusinessLogic.Properties;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Core
{
	public sealed class WebArticleOverviewFilterCalculator
	{
		/// <summary>
		/// Matches the bare word Style when it is not in brackets and is followed by a comparison
		/// operator, LIKE, IN or IS. For example, "Style = 'x'" becomes "[Style] = 'x'". "[Style] =
		/// 'x'" is left alone, and "StyleName = 1" fails the word boundary.
		/// </summary>
		private static readonly Regex legacyStyleFieldRegex = new Regex(
			@"(?<!\[)\bStyle\b(?!\])(?=\s*(=|<>|!=|<=|>=|<|>|LIKE\b|IN\b|IS\b))",
			RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.CultureInvariant);

		private WebProject project;
		private WebStyleFieldDefinitionBase fieldDefinition;
		/// <summary>
		/// Every read and write uses the field name plus a suffix as the key. For a field named
		/// News, the count is stored under "NewsCount".
		/// </summary>
		private StringObjectDictionary values;

		public static string AllAreasName => Resources.AllAreas;

		private static string normalizeLegacyAdditionalFilterCondition(string additionalFilterCondition)
		{
			if (string.IsNullOrWhiteSpace(additionalFilterCondition))
				return string.Empty;

			return legacyStyleFieldRegex.Replace(additionalFilterCondition, "[Style]");
		}

		/// <summary>
		/// Strips outer parenthesis pairs recursively, so "( ( ) )" counts as empty. "(a) OR (b)"
		/// is not empty, because its inner text "a) OR (b" still has content.
		/// </summary>
		private static bool isEffectivelyEmptyFilterCondition(string filterCondition)
		{
			if (string.IsNullOrWhiteSpace(filterCondition))
				return true;

			string trimmed = filterCondition.Trim();
			if (trimmed.Length >= 2 && trimmed[0] == '(' && trimmed[^1] == ')')
			{
				string inner = trimmed[1..^1];
				return isEffectivelyEmptyFilterCondition(inner);
			}

			return false;
		}

		private static string normalizeEffectiveFilterCondition(string filterCondition)
		{
			return isEffectivelyEmptyFilterCondition(filterCondition) ? string.Empty : filterCondition?.Trim() ?? string.Empty;
		}

		/// <summary>
		/// Both inputs are normalized first, so "()" counts as missing. "A" and "B" give "(A) AND
		/// (B) " with a trailing space. If one side is empty, the other side is returned without
		/// wrapping.
		/// </summary>
		private static string combineFilterConditions(string primaryFilterCondition, string additionalFilterCondition)
		{
			string normalizedPrimaryFilter = normalizeEffectiveFilterCondition(primaryFilterCondition);
			string normalizedAdditionalFilter = normalizeEffectiveFilterCondition(additionalFilterCondition);

			if (string.IsNullOrWhiteSpace(normalizedPrimaryFilter))
				return normalizedAdditionalFilter;
			if (string.IsNullOrWhiteSpace(normalizedAdditionalFilter))
				return normalizedPrimaryFilter;

			return $"({normalizedPrimaryFilter}) AND ({normalizedAdditionalFilter}) ";
		}

		/// <summary>
		/// Sets the entries to null instead of removing them. With no field definition the name is
		/// null, so the keys are just the suffixes, such as "Count".
		/// </summary>
		public void ResetExtendedFieldDefinitions()
		{
			var values = this.values;
			string fieldName = this.fieldDefinition?.Name;

			values[fieldName + "DateBegin"] = null;
			values[fieldName + "DateEnd"] = null;
			values[fieldName + "Area"] = null;
			values[fieldName + "Count"] = null;

			values[fieldName + "SortField"] = null;
			values[fieldName + "SortDescending"] = null;

			values[fieldName + "SqlFilter"] = null;
			values[fieldName + "SqlSort"] = null;

			values[fieldName + "Filter"] = null;
			values[fieldName + "Sort"] = null;

			values[fieldName + "DateCreated"] = null;
			values[fieldName + "Position"] = null;
			values[fieldName + "Creator"] = null;
			values[fieldName + "Name"] = null;
		}

		public WebArticleOverviewFilterCalculator(WebProject project, WebStyleFieldDefinitionBase fieldDefinition,
			StringObjectDictionary _values)
		{
			this.project = project;
			this.fieldDefinition = fieldDefinition;
			this.values = _values;
		}

		public string GetSqlFilterCode(string additionalFilterCondition = null)
		{
			// The legacy rewrite runs before the emptiness check, so an additional condition of "
			// ()  " becomes empty here.
			additionalFilterCondition = normalizeEffectiveFilterCondition(normalizeLegacyAdditionalFilterCondition(additionalFilterCondition));
			// Without a field definition, only the caller's condition can apply. It is wrapped in
			// parentheses with surrounding spaces.
			if (this.fieldDefinition == null)
			{
				return string.IsNullOrWhiteSpace(additionalFilterCondition)
					? string.Empty
					: " (" + additionalFilterCondition + ") ";
			}

			var values = this.values;
			string fieldName = this.fieldDefinition.Name;

			// In custom mode, the date, area and page settings are ignored completely.
			if (this.UseCustomSqlFilterAndSort)
			{
				return combineFilterConditions(
					normalizeEffectiveFilterCondition(ConvertHelper.ToString(values[fieldName + "SqlFilter"], string.Empty)),
					additionalFilterCondition);
			}

			string result = string.Empty;

			// Each clause ends with " AND ". TrimEndWord removes the trailing one after all
			// clauses have been added.
			DateTime dateBegin = ConvertHelper.ToDateTime(values[fieldName + "DateBegin"]);
			if (DateTimeHelper.IsDateValid(dateBegin))
			{
				dateBegin = dateBegin.Date;
				result += " [DateCreated] >= " + this.project.DataQuerier?.FormatDateAndTime(dateBegin) + " AND ";
			}

			dateBegin = ConvertHelper.ToDateTime(values[fieldName + "DateEnd"]);
			if (DateTimeHelper.IsDateValid(dateBegin))
			{
				// Moves the end date to 23:59:59 of that day, so items created at any time on the
				// end date still match.
				dateBegin = dateBegin.Date + new TimeSpan(23, 59, 59);
				result += " [DateCreated] <= " + this.project.DataQuerier?.FormatDateAndTime(dateBegin) + " AND ";
			}

			string areaName = ConvertHelper.ToString(values[fieldName + "Area"], string.Empty)?.Trim();
			// An empty area, "*" or the localized all-areas name adds no clause. Single quotes are
			// doubled, so Men's becomes 'Men''s'.
			if (!string.IsNullOrEmpty(areaName) && areaName != AllAreasName && areaName != "*")
			{
				result += " [Area]='" + areaName.Replace("'", "''") + "' AND ";
			}

			// Entries look like "12~true;15~false". Page 12 expands to itself and its descendants,
			// while page 15 gives "[PageID] = 15".
			string[] pageIDsSplit = ConvertHelper.ToString(values[fieldName + "EnhancedPages"], string.Empty)
				?.Split(new[] {';'}, StringSplitOptions.RemoveEmptyEntries);
			if (pageIDsSplit != null && pageIDsSplit.Length > 0)
			{
				var filterTokens = new List<string>();
				foreach (string token in pageIDsSplit)
				{
					if (string.IsNullOrEmpty(token)) continue;

					string[] pageSettings = token.Split('~');
					int pageID = ConvertHelper.ToInt32(pageSettings[0]);
					bool includingChildPages = ConvertHelper.ToBoolean(pageSettings[1]);

					if (includingChildPages)
					{
						var currentPage = this.project.PageManager.GetPageByID(pageID);
						// The recursive string ends with "OR ", which is removed here. If no page
						// in the tree is active, nothing is left and the entry is skipped.
						string deepFilter = ProducerStringHelper.TrimEndWord(getPagesDeepOrString(currentPage), "OR").Trim();
						if (!string.IsNullOrWhiteSpace(deepFilter))
						{
							filterTokens.Add(deepFilter);
						}
					}
					else
					{
						filterTokens.Add($"[PageID] = {pageID}");
					}
				}

				if (filterTokens.Count > 0)
				{
					// The page group has no trailing AND and is always the last clause. The trim
					// below therefore only affects date or area clauses when no page group was
					// added.
					result += "( " + string.Join(" OR ", filterTokens) + " ) ";
				}
			}

			// remove last AND, if any
			result = ProducerStringHelper.TrimEndWord(result, "AND");

			return combineFilterConditions(result, additionalFilterCondition);
		}

		/// <summary>
		/// An inactive page adds no clause of its own, but its children are still visited and can
		/// still match.
		/// </summary>
		private static string getPagesDeepOrString(Webbing.Pages.WebPage page)
		{
			if (page == null) return string.Empty;

			string result = page.IsActive
				? $" [PageID] = {page.ID} OR "
				: string.Empty;

			foreach (var childPage in page.ChildPages)
			{
				result += getPagesDeepOrString(childPage);
			}

			return result;
		}

		/// <summary>
		/// Reports true only when the sort field is exactly "Position". Descending is read with
		/// true passed to ConvertHelper as the fallback, which mirrors GetSqlSortCode.
		/// </summary>
		public bool WantSortByOrderPosition(out bool descending)
		{
			var values = this.values;
			string fieldName = this.fieldDefinition?.Name;

			if (this.UseCustomSqlFilterAndSort)
			{
				descending = false;
				return false;
			}

			string fieldSortName = ConvertHelper.ToString(values[fieldName + "SortField"], string.Empty)?.Trim();
			if (string.IsNullOrEmpty(fieldSortName))
			{
				descending = false;
				return false;
			}

			descending = ConvertHelper.ToBoolean(values[fieldName + "SortDescending"], true);
			return fieldSortName == "Position";
		}

		/// <summary>
		/// Any EnhancedPages entry wins over a stored SqlFilter. A SqlFilter that is only
		/// whitespace or parentheses does not turn custom mode on.
		/// </summary>
		public bool UseCustomSqlFilterAndSort
		{
			get
			{
				var values = this.values;
				string fieldName = this.fieldDefinition?.Name;

				// EnhancedPages gehen vor SqlFilter
				string pageIDs = ConvertHelper.ToString(values[fieldName + "EnhancedPages"], string.Empty);
				if (pageIDs?.Split(new[] {';'}, StringSplitOptions.RemoveEmptyEntries).Length > 0)
					return false;

				return !isEffectivelyEmptyFilterCondition(ConvertHelper.ToString(values[fieldName + "SqlFilter"], string.Empty)?.Trim());
			}
		}

		public string GetSqlSortCode()
		{
			if (this.fieldDefinition == null) return string.Empty;

			var values = this.values;
			string fieldName = this.fieldDefinition.Name;

			if (this.UseCustomSqlFilterAndSort)
			{
				return ConvertHelper.ToString(values[fieldName + "SqlSort"], string.Empty)?.Trim() ?? string.Empty;
			}

			string fieldSortName = ConvertHelper.ToString(values[fieldName + "SortField"], string.Empty)?.Trim();
			if (string.IsNullOrEmpty(fieldSortName))
				return string.Empty;

			// The field name is put in brackets and any "]" in it is doubled, so Sort]X becomes
			// [Sort]]X].
			string result = "[" + fieldSortName.Replace("]", "]]") + "]";

			if (ConvertHelper.ToBoolean(values[fieldName + "SortDescending"], true))
			{
				result += " DESC ";
			}

			return result;
		}

		private int getCount()
		{
			var values = this.values;
			string fieldName = this.fieldDefinition?.Name;
			return ConvertHelper.ToInt32(values[fieldName + "Count"]);
		}

		public string GetFullSqlCode(string additionalFilterCondition)
		{
			return getSqlString(this.GetSqlFilterCode(additionalFilterCondition), this.GetSqlSortCode(), this.getCount());
		}

		/// <summary>
		/// A count of zero or less adds no TOP clause. The filter is wrapped in parentheses so that
		/// an OR inside it cannot escape the [Style] IS NOT NULL condition.
		/// </summary>
		private static string getSqlString(string filter, string sort, int count)
		{
			string result = count > 0
				? $"SELECT TOP {count} * FROM [PageItem]"
				: "SELECT *  FROM [PageItem]";

			if (string.IsNullOrEmpty(filter))
			{
				result += " WHERE [Style] IS NOT NULL";
			}
			else
			{
				result += " WHERE [Style] IS NOT NULL AND (" + filter + ")";
			}

			if (!string.IsNullOrEmpty(sort))
			{
				result += " ORDER BY " + sort;
			}

			return result;
		}

		private int GetPageCount()
		{
			var values = this.values;
			string fieldName = this.fieldDefinition?.Name;

			string pageIDs = ConvertHelper.ToString(values[fieldName + "EnhancedPages"], string.Empty);
			string[] pageIDsSplit = pageIDs?.Split(new[] {';'}, StringSplitOptions.RemoveEmptyEntries);

			return pageIDsSplit == null ? 0 : pageIDsSplit.Length;
		}

		/// <summary>
		/// The settings are usable when a custom filter is in effect or when at least one page
		/// entry exists. A date or area setting on its own does not count.
		/// </summary>
		public bool IsValid() => this.UseCustomSqlFilterAndSort || this.GetPageCount() > 0;
	}
}
