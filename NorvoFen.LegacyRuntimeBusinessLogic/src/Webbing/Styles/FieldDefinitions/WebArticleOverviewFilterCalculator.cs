/*
 * Turns the stored settings of an article overview field into SQL text against the PageItem table.
 * Settings are read from a string-keyed dictionary under keys formed from the field definition's
 * name plus a suffix such as SqlFilter, Area, EnhancedPages, SortField or Count. GetFullSqlCode
 * joins the filter, the sort and the row count into one SELECT. A non-empty stored SqlFilter or
 * SqlSort replaces the generated clause. The project supplies date formatting and page lookup.
 */
using System;
using System.Linq;
using NorvoFen.CommonInterfaces;
using NorvoFen.LegacyRuntimeBase.Localization;
using NorvoFen.LegacyRuntimeBase.Sys;
using NorvoFen.LegacyRuntimeBusinessLogic.Properties;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Misc;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles.FieldDefinitions.GridProvider;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Common;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles.FieldDefinitions
{
	public sealed class WebArticleOverviewFilterCalculator
	{
		#region Fields

		/// <summary>
		/// May be null; the filter, sort and count methods check for that and then fall back to
		/// empty or zero.
		/// </summary>
		private readonly WebStyleFieldDefinitionBase _fieldDefinition;
		private readonly StringObjectDictionary _values;
		private readonly WebProject _webProject;

		#endregion

		#region Props
		/// <summary>
		/// An Area setting equal to this localized label or to '*' adds no area condition.
		/// </summary>
		public static string AllAreasName { get { return Resources.Str_UIPageItems_AllAreas; } }

		#endregion

		#region Construction and Destruction

		public WebArticleOverviewFilterCalculator(WebProject project, WebStyleFieldDefinitionBase fieldDefinition, StringObjectDictionary values)
		{
			_webProject = project;
			_fieldDefinition = fieldDefinition;
			_values = values;
		}
		#endregion

		#region Public Methods

		/// <summary>
		/// Returns a condition without the WHERE keyword, or an empty string. With a null
		/// definition, only the extra condition is returned, in parentheses, and only if it is
		/// non-blank.
		/// </summary>
		public string GetSqlFilterCode(string additionalFilterCondition = null)
		{
			if (_fieldDefinition == null)
			{
				if (!string.IsNullOrEmpty(additionalFilterCondition) && additionalFilterCondition.Trim().Length > 0)
				{
					return String.Format(" ({0}) ", additionalFilterCondition);
				}
				return String.Empty;
			}

			StringObjectDictionary values = _values;
			string name = _fieldDefinition.Name;

			// A non-blank stored SqlFilter is used verbatim and skips every generated condition.
			string sqlFilter = ConvertHelper.ToString(values[name + "SqlFilter"], String.Empty).Trim();
			if (string.IsNullOrEmpty(sqlFilter) || sqlFilter.Trim().Length <= 0)
			{
				var filter = String.Empty;

				// DATES
				DateTime dtBegin = ConvertHelper.ToDateTime(values[name + "DateBegin"]);
				// Only dates that DateTimeHelper accepts add a bound; the begin date is cut to
				// midnight.
				if (DateTimeHelper.IsDateValid(dtBegin))
				{
					// normalize
					dtBegin = dtBegin.Date;

					filter += string.Format(" [DateCreated] >= {0} AND ", _webProject.DataQuerier.FormatDateAndTime(dtBegin));
				}

				DateTime dtEnd = ConvertHelper.ToDateTime(values[name + "DateEnd"]);
				// The end date is widened to 23:59:59 of its day, so an end set at 14:30 still
				// includes articles created that evening.
				if (DateTimeHelper.IsDateValid(dtEnd))
				{
					// normalize
					dtEnd = (dtEnd.Date + new TimeSpan(23, 59, 59));

					filter += string.Format(" [DateCreated] <= {0} AND ", _webProject.DataQuerier.FormatDateAndTime(dtEnd));
				}

				// AREA
				var area = ConvertHelper.ToString(values[name + "Area"], String.Empty).Trim();
				if (!string.IsNullOrEmpty(area) && area != AllAreasName && area != "*")
				{
					// Quotes are doubled inside the literal: area a'b becomes [Area]='a''b'.
					filter += string.Format(" [Area]='{0}' AND ", area.Replace("'", "''"));
				}

				// ENHANCED PAGES
				var pages = ConvertHelper.ToString(values[name + "EnhancedPages"], String.Empty).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
				// Entries are ';'-separated id~flag pairs, where the id comes before the '~' and
				// the flag after it. Take '5~x;7~y' where only y converts to true: page 5 adds
				// [PageID] = 5, and page 7 adds itself and its descendants that are active, all
				// ORed inside one pair of parentheses.
				if (pages.Length > 0)
				{
					var sub = string.Empty;
					sub += "( ";
					int added = 0;

					foreach (string t in pages)
					{
						if (!string.IsNullOrEmpty(t))
						{
							string[] values2 = t.Split(new[] { '~' });
							int id = ConvertHelper.ToInt32(values2[0]);

							if (ConvertHelper.ToBoolean(values2[1]))
							{
								var page = _webProject.PageManager.GetPageByID(id);
								// GetPageByID can return null, and in that case nothing is added.
								// Only an entry that yields a condition is counted in "added".
								var deep = getPagesDeepOrString(page);
								if (deep.Length > 0)
								{
									sub += deep;
									added++;
								}
							}
							else
							{
								sub += string.Format(" [PageID] = {0} OR ", id);
								added++;
							}
						}
					}

					// strip away " OR " at the end
					sub = WebPageManager.TrimEndWord(sub, "OR");

					sub += ") ";

					// The parentheses are added to the filter only when at least one entry
					// yielded a condition. This avoids emitting an empty "( )".
					if (added > 0)
					{
						filter += sub;
					}
				}

				// strip away " AND " at the end
				filter = WebPageManager.TrimEndWord(filter, "AND");

				if (!string.IsNullOrEmpty(additionalFilterCondition) && additionalFilterCondition.Trim().Length > 0)
				{
					// For example, a generated filter [Area]='x' with the extra condition a=1
					// gives ([Area]='x') AND (a=1).
					filter = filter.Trim().Length <= 0
						? String.Format("({0}) ", additionalFilterCondition)
						: String.Format("({0}) AND ({1}) ", filter, additionalFilterCondition);
				}
				
				return filter;
			}

			
			if (!string.IsNullOrEmpty(additionalFilterCondition) && additionalFilterCondition.Trim().Length > 0)
			{
				sqlFilter = String.Format("({0}) AND ({1}) ", sqlFilter, additionalFilterCondition);
			}
				
			return sqlFilter;
		}

		/// <summary>
		/// Walks the page tree depth-first, emitting ' [PageID] = n OR ' for each active page. An
		/// inactive page adds nothing itself, but its children are still visited.
		/// </summary>
		private static string getPagesDeepOrString(WebPage page)
		{
			if (page == null)
				return string.Empty;

			string result;
			if (page.IsActive)
			{
				result = string.Format(" [PageID] = {0} OR ", page.ID);
			}
			else
			{
				result = String.Empty;
			}

			WebPageCollection children = page.ChildPages;
			if (children != null)
			{
				result = children.Aggregate(result, (current, childPage) => current + getPagesDeepOrString(childPage));
			}

			return result;
		}

		/// <summary>
		/// Returns true only when no SqlSort is stored and SortField is exactly 'Position'. In that
		/// case descending comes from SortDescending; in every other case it is false.
		/// </summary>
		public bool WantSortByOrderPosition(out bool descending)
		{
			StringObjectDictionary values = _values;
			string name = _fieldDefinition.Name;

			string sqlSort = ConvertHelper.ToString(values[name + "SqlSort"], String.Empty).Trim();
			if (string.IsNullOrEmpty(sqlSort))
			{
				// Portal fields
				var sortField = ConvertHelper.ToString(values[name + "SortField"], String.Empty).Trim();
				if (string.IsNullOrEmpty(sortField))
				{
					descending = false;
					return false;
				}

				descending = ConvertHelper.ToBoolean(values[name + "SortDescending"], true);
				return sortField == "Position";
			}
			descending = false;
			return false;
		}

		/// <summary>
		/// A stored SqlSort is returned as is. Otherwise SortField is bracketed with any ']'
		/// doubled, so Title gives [Title]. ' DESC ' follows when SortDescending converts to true.
		/// </summary>
		public string GetSqlSortCode()
		{
			if (_fieldDefinition == null)
				return String.Empty;

			StringObjectDictionary values = _values;
			string name = _fieldDefinition.Name;

			string sqlSort = ConvertHelper.ToString(values[name + "SqlSort"], String.Empty).Trim();
			if (string.IsNullOrEmpty(sqlSort))
			{
				// Portal fields
				string sortField = ConvertHelper.ToString(values[name + "SortField"], String.Empty).Trim();
				if (string.IsNullOrEmpty(sortField))
				{
					return String.Empty;
				}

				var result = string.Format("[{0}]", sortField.Replace("]", "]]"));
				bool descending = ConvertHelper.ToBoolean(values[name + "SortDescending"], true);
				if (descending)
				{
					result += " DESC ";
				}

				return result;
			}

			return sqlSort;
		}

		/// <summary>
		/// Zero or less means getSqlString adds no TOP limit.
		/// </summary>
		private int getCount()
		{
			if (_fieldDefinition == null)
				return 0;

			StringObjectDictionary values = _values;
			string name = _fieldDefinition.Name;

			var count = ConvertHelper.ToInt32(values[name + "Count"]);
			return count;
		}

		public string GetFullSqlCode(string additionalFilterCondition)
		{
			return getSqlString(GetSqlFilterCode(additionalFilterCondition), GetSqlSortCode(), getCount());
		}

		private static string getSqlString(string filter, string sort, int count)
		{
			// A count of 20 gives SELECT TOP 20 * FROM [PageItem].
			string query = count > 0 ? String.Format("SELECT TOP {0} * FROM [PageItem]", count) : "SELECT *  FROM [PageItem]";

			// Rows always need a Style and a MetaInfo that is null, empty or '0'. The filter is
			// wrapped in parentheses so its ORs stay grouped under the AND.
			if (string.IsNullOrEmpty(filter))
			{
				query += @" WHERE [Style] IS NOT NULL AND 
					([MetaInfo] IS null OR 
					[MetaInfo]='' OR [MetaInfo]='0')";
			}
			else
			{
				query += @" WHERE [Style] IS NOT NULL AND 
					([MetaInfo] IS NULL OR 
					[MetaInfo]='' OR 
					[MetaInfo]='0') AND (" + filter + ")";
			}
			// add type - really only normal items
			query += string.Format(" AND [Type]={0} ", (int)PageItemType.Article);

			// ORDER BY is appended after the Type condition, so the sort text must be a column
			// list only.
			if (!string.IsNullOrEmpty(sort))
			{
				query = query + (" ORDER BY " + sort);
			}

			return query;
		}

		/// <summary>
		/// Counts the non-empty EnhancedPages entries without parsing them or looking up pages.
		/// </summary>
		public int GetPageCount()
		{
			StringObjectDictionary values = _values;
			string name = _fieldDefinition.Name;

			string[] pages = ConvertHelper.ToString(values[name + "EnhancedPages"], String.Empty).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
			return pages.Length;
		}
		#endregion
	}
}
