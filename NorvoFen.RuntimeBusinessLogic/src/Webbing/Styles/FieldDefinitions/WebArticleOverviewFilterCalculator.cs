/*
 * Turns the settings of an article-overview field into SQL over the PageItem table. Settings are
 * read from a string-keyed dictionary under keys formed from the field definition's name plus a
 * suffix such as SqlFilter, DateBegin, Area, EnhancedPages, SortField or Count. GetFullSqlCode
 * joins the results of GetSqlFilterCode, GetSqlSortCode and a private row count into one SELECT.
 * The filter path uses the project's data querier to format dates and its page manager to expand
 * page trees. When a raw SqlFilter or SqlSort value is present, it replaces the generated clause.
 */
using System;
using System.Linq;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Styles.FieldDefinitions
{
    /// <summary>
    /// Holds the project, field definition and value dictionary for one calculation. Nothing is
    /// computed in the constructor, so each public method reads the settings again when called.
    /// </summary>
    public sealed class WebArticleOverviewFilterCalculator
    {
        readonly WebStyleFieldDefinitionBase _fieldDefinition;
        readonly StringObjectDictionary _values;
        readonly WebProject _webProject;

        /// <summary>
        /// No argument is checked here. GetSqlFilterCode, GetSqlSortCode and the row count handle a
        /// null field definition, but WantSortByOrderPosition and GetPageCount read its Name
        /// directly and need a non-null one. The project is used only for date formatting and deep
        /// page lookup.
        /// </summary>
        public WebArticleOverviewFilterCalculator(WebProject project, WebStyleFieldDefinitionBase fieldDefinition, StringObjectDictionary values)
        {
            _webProject = project;
            _fieldDefinition = fieldDefinition;

            _values = values;
        }

        /// <summary>
        /// Localized label for the all-areas choice. An Area setting equal to this label, or to
        /// "*", adds no area condition.
        /// </summary>
        public static string AllAreasName
        {
            get { return RuntimeBusinessLogic.Properties.Resources.Str_UIPageItems_AllAreas; }
        }

        /// <summary>
        /// Builds the body of a WHERE clause without the WHERE keyword. With no field definition,
        /// only the additional condition is returned, in parentheses, or an empty string. A
        /// non-blank SqlFilter setting is used as it stands. Otherwise, conditions on creation
        /// date, area and pages are joined with AND. A non-blank additionalFilterCondition is ANDed
        /// onto the result in both cases.
        /// </summary>
        public string GetSqlFilterCode(string additionalFilterCondition = null)
        {
            if (_fieldDefinition != null)
            {
                var values = _values;
                var prefixName = _fieldDefinition.Name;

                // The empty fallback plus Trim means an empty or whitespace-only SqlFilter falls
                // through to the generated filter.
                var rawFilter = Ralvenor.VoyagerLibrary.Common.ConvertHelper.ToString(values[prefixName + "SqlFilter"], string.Empty).Trim();
                if (string.IsNullOrEmpty(rawFilter) || rawFilter.Trim().Length <= 0)
                {
                    // Each condition is appended with a trailing " AND ", and only the last one is
                    // cut off once all parts are in.
                    var sqlFilter = string.Empty;

                    // A DateBegin that IsDateValid rejects adds nothing. A valid one is cut to
                    // midnight, so items created at any time on the start day match.
                    var dt = Ralvenor.VoyagerLibrary.Common.ConvertHelper.ToDateTime(values[prefixName + "DateBegin"]);
                    if (DateTimeHelper.IsDateValid(dt))
                    {
                        dt = dt.Date;
                        sqlFilter += string.Format(" [DateCreated] >= {0} AND ", _webProject.DataQuerier.FormatDateAndTime(dt));
                    }

                    dt = Ralvenor.VoyagerLibrary.Common.ConvertHelper.ToDateTime(values[prefixName + "DateEnd"]);
                    if (DateTimeHelper.IsDateValid(dt))
                    {
                        // The end is moved to 23:59:59 of its day so items created later that day
                        // still match. For example, a value at 08:15 becomes 23:59:59 of the same
                        // date.
                        dt = dt.Date + new TimeSpan(23, 59, 59);
                        sqlFilter += string.Format(" [DateCreated] <= {0} AND ", _webProject.DataQuerier.FormatDateAndTime(dt));
                    }

                    var area = Ralvenor.VoyagerLibrary.Common.ConvertHelper.ToString(values[prefixName + "Area"], string.Empty).Trim();
                    if (!string.IsNullOrEmpty(area) && area != AllAreasName && area != "*")
                    {
                        // Single quotes are doubled so the area stays inside one SQL string
                        // literal. For example, it's becomes 'it''s'.
                        sqlFilter += string.Format(" [Area]='{0}' AND ", area.Replace("'", "''"));
                    }

                    // EnhancedPages is a ';'-separated list of pageId~flag entries, with empty
                    // pieces dropped. For example, "12~true;;15~false" splits into "12~true" and
                    // "15~false".
                    var pages = Ralvenor.VoyagerLibrary.Common.ConvertHelper.ToString(values[prefixName + "EnhancedPages"]
                        , string.Empty).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

                    if (pages.Length > 0)
                    {
                        var sqlPages = string.Empty;

                        // All page conditions go into one parenthesised OR group, so they combine
                        // with the date and area conditions as a single AND term.
                        sqlPages += "( ";

                        var cnt = 0;
                        foreach (var page in pages)
                        {
                            if (string.IsNullOrEmpty(page))
                            {
                                continue;
                            }

                            // The part before '~' is converted to the page ID, and the part after
                            // it to the deep flag.
                            var pageParts = page.Split(new[] { '~' });
                            var pageId = Ralvenor.VoyagerLibrary.Common.ConvertHelper.ToInt32(pageParts[0]);
                            var deep = Ralvenor.VoyagerLibrary.Common.ConvertHelper.ToBoolean(pageParts[1]);

                            if (deep)
                            {
                                // A deep entry looks the page up in the project and adds the page
                                // and its descendants. If the lookup yields null,
                                // getPagesDeepOrString returns an empty string and the entry is
                                // not counted.
                                var webPage = _webProject.PageManager.GetPageByID(pageId);

                                var deepPages = getPagesDeepOrString(webPage);
                                sqlPages += deepPages;
                                if (deepPages.Length > 0)
                                {
                                    cnt++;
                                }
                            }
                            else
                            {
                                // A flat entry adds its ID without looking the page up, so neither
                                // existence nor IsActive is checked for it.
                                sqlPages += string.Format(" [PageID] = {0} OR ", pageId);
                                cnt++;
                            }
                        }

                        // TrimEndWord drops the "OR" left behind by the last page condition, and
                        // then the group is closed.
                        sqlPages = ProducerStringHelper.TrimEndWord(sqlPages, "OR");
                        sqlPages += ") ";

                        // The group is added only if some entry was seen. A deep entry whose page
                        // is missing or has no active pages does not count, so "( )" is never added.
                        if (cnt > 0)
                        {
                            sqlFilter += sqlPages;
                        }
                    }

                    // Drops the trailing AND left by the last appended condition.
                    sqlFilter = ProducerStringHelper.TrimEndWord(sqlFilter, "AND");

                    if (!string.IsNullOrEmpty(additionalFilterCondition) && additionalFilterCondition.Trim().Length > 0)
                    {
                        // If no conditions were generated, only the extra condition is returned.
                        // Otherwise both parts are parenthesised and joined, for example "(a) AND
                        // (b) ".
                        sqlFilter = sqlFilter.Trim().Length <= 0
                            ? string.Format("({0}) ", additionalFilterCondition)
                            : string.Format("({0}) AND ({1}) ", sqlFilter, additionalFilterCondition);
                    }

                    return sqlFilter;
                }
                else
                {
                    // A raw SqlFilter is used exactly as set, only trimmed. The date, area and
                    // page settings are then ignored.
                    var filter = rawFilter;

                    if (!string.IsNullOrEmpty(additionalFilterCondition) && additionalFilterCondition.Trim().Length > 0)
                    {
                        filter = string.Format("({0}) AND ({1}) ", filter, additionalFilterCondition);
                    }

                    return filter;
                }
            }
            else
            {
                // Without a field definition there are no settings, so only the additional
                // condition, if any, forms the filter.
                if (!string.IsNullOrEmpty(additionalFilterCondition) && additionalFilterCondition.Trim().Length > 0)
                {
                    return string.Format(" ({0}) ", additionalFilterCondition);
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Recursively collects " [PageID] = n OR " for the page and for each descendant that is
        /// active. An inactive page adds nothing itself, but its children are still visited, so an
        /// active child under an inactive parent is included. A null page, or a tree of only
        /// inactive pages, gives an empty string.
        /// </summary>
        static string getPagesDeepOrString(WebPage page)
        {
            if (page == null)
            {
                return string.Empty;
            }

            string ret;
            if (page.IsActive)
            {
                ret = string.Format(" [PageID] = {0} OR ", page.ID);
            }
            else
            {
                ret = string.Empty;
            }

            var childPages = page.ChildPages;
            if (childPages != null)
            {
                // Aggregate starts from this page's own part and appends each child's subtree in
                // ChildPages order.
                ret = childPages.Aggregate(ret, (current, childPage) => current + getPagesDeepOrString(childPage));
            }

            return ret;
        }

        /// <summary>
        /// Returns true only when no raw SqlSort is set and SortField is exactly "Position",
        /// compared case-sensitively. When SortField is non-blank, descending comes from
        /// SortDescending with a fallback of true. In the other cases both outputs are false.
        /// </summary>
        public bool WantSortByOrderPosition(out bool descending)
        {
            var values = _values;
            var prefixName = _fieldDefinition.Name;

            var rawSortCode = Ralvenor.VoyagerLibrary.Common.ConvertHelper.ToString(values[prefixName + "SqlSort"], string.Empty).Trim();
            if (string.IsNullOrEmpty(rawSortCode))
            {
                var sortCode = Ralvenor.VoyagerLibrary.Common.ConvertHelper.ToString(values[prefixName + "SortField"], string.Empty).Trim();
                if (string.IsNullOrEmpty(sortCode))
                {
                    descending = false;
                    return false;
                }

                // Computed for any non-blank SortField. The caller should use it only when the
                // method returns true.
                descending = Ralvenor.VoyagerLibrary.Common.ConvertHelper.ToBoolean(values[prefixName + "SortDescending"], true);
                return sortCode == "Position";
            }

            descending = false;
            return false;
        }

        /// <summary>
        /// Returns the ORDER BY body. A raw SqlSort is returned as it stands. Otherwise the
        /// SortField name becomes a bracketed identifier, followed by DESC unless SortDescending is
        /// false. A missing field definition or a blank SortField gives an empty string.
        /// </summary>
        public string GetSqlSortCode()
        {
            if (_fieldDefinition != null)
            {
                var values = _values;
                var prefixName = _fieldDefinition.Name;

                var rawSortCode = Ralvenor.VoyagerLibrary.Common.ConvertHelper.ToString(values[prefixName + "SqlSort"], string.Empty).Trim();
                if (string.IsNullOrEmpty(rawSortCode))
                {
                    var sortCode = Ralvenor.VoyagerLibrary.Common.ConvertHelper.ToString(values[prefixName + "SortField"], string.Empty).Trim();
                    if (string.IsNullOrEmpty(sortCode))
                    {
                        return string.Empty;
                    }

                    // Closing brackets are doubled so the name stays one bracketed identifier. For
                    // example, a]b becomes [a]]b].
                    var retValue = string.Format("[{0}]", sortCode.Replace("]", "]]"));
                    // The fallback passed is true, so an unset flag sorts descending. For example,
                    // SortField Title gives "[Title] DESC ".
                    if (Ralvenor.VoyagerLibrary.Common.ConvertHelper.ToBoolean(values[prefixName + "SortDescending"], true))
                    {
                        retValue += " DESC ";
                    }

                    return retValue;
                }
                else
                {
                    return rawSortCode;
                }
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Row limit read from the Count setting. It is 0 without a field definition, and any value
        /// of 0 or less leaves out the TOP clause.
        /// </summary>
        int getCount()
        {
            if (_fieldDefinition == null)
            {
                return 0;
            }

            var values = _values;
            var prefixName = _fieldDefinition.Name;

            return Ralvenor.VoyagerLibrary.Common.ConvertHelper.ToInt32(values[prefixName + "Count"]);
        }

        /// <summary>
        /// The filter, the sort and the count are each read from the current settings, in that
        /// order, and passed to getSqlString.
        /// </summary>
        public string GetFullSqlCode(string additionalFilterCondition)
        {
            return getSqlString(GetSqlFilterCode(additionalFilterCondition), GetSqlSortCode(), getCount());
        }

        /// <summary>
        /// Always selects from PageItem. It keeps only rows with a non-null Style and a MetaInfo
        /// that is null, empty or '0', and limits Type to articles. The filter goes in parentheses,
        /// and the sort comes last after ORDER BY.
        /// </summary>
        static string getSqlString(string filter, string sort, int count)
        {
            // For example, a count of 5 gives "SELECT TOP 5 * FROM [PageItem]". A count of 0 or
            // less selects all matching rows.
            var sql = count > 0
                ? string.Format("SELECT TOP {0} * FROM [PageItem]", count)
                : "SELECT *  FROM [PageItem]";

            if (string.IsNullOrEmpty(filter))
            {
                sql += " WHERE [Style] IS NOT NULL AND \r\n\t\t\t\t\t([MetaInfo] IS null OR \r\n\t\t\t\t\t[MetaInfo]='' OR [MetaInfo]='0')";
            }
            else
            {
                // The caller's filter is wrapped in parentheses so an OR inside it cannot escape
                // the fixed conditions ANDed before it.
                sql += " WHERE [Style] IS NOT NULL AND \r\n\t\t\t\t\t([MetaInfo] IS NULL OR \r\n\t\t\t\t\t[MetaInfo]='' OR \r\n\t\t\t\t\t[MetaInfo]='0') AND (" + filter + ")";
            }

            // The enum is written as its integer value, so the Type column is compared
            // numerically.
            sql += string.Format(" AND [Type]={0} ", (int)PageItems.Common.PageItemType.Article);

            if (!string.IsNullOrEmpty(sort))
            {
                // The sort text is appended as given after the Type condition, so a raw SqlSort
                // must already be a valid ORDER BY list.
                sql += " ORDER BY " + sort;
            }

            return sql;
        }

        /// <summary>
        /// Gibt die konfigurierte Anzahl Seiten zurück.
        /// </summary>
        public int GetPageCount()
        {
            // Counts the non-empty ';'-separated EnhancedPages entries without parsing them. A
            // deep entry counts as one page whatever its subtree holds. For example, "3~x;;4~y"
            // gives 2.
            var values = _values;
            var prefixName = _fieldDefinition.Name;

            var pages = Ralvenor.VoyagerLibrary.Common.ConvertHelper.ToString(
                    values[prefixName + "EnhancedPages"], string.Empty).Split
                    (new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

            return pages.Length;
        }
    }
}
