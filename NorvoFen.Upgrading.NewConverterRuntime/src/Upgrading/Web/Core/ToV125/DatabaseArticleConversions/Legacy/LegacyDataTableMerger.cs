/*
 * Folds link helper columns into their base column in a legacy DataTable. For every column X that
 * has an X_url or X_target column, each row's X is rewritten as an HTML anchor built from those
 * values, and the helper columns are then dropped. The work runs in three passes: collect the base
 * columns, rewrite the rows, remove the helper columns. The passes are separate because the
 * Columns collection must not change while it is being enumerated.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Ralvenor.VoyagerLibrary.Data;
using ZetaShortPaths;

namespace NorvoFen.Upgrading.NewConverterRuntime.Upgrading.Web.Core.ToV125.DatabaseArticleConversions.Legacy
{
    internal static class LegacyDataTableMerger
    {
        public static void Merge(DataTable table)
        {
            // A null table, or one with no columns or no rows, is left untouched, so with no rows
            // the helper columns also stay.
            if (table == null || table.Columns.Count <= 0 || table.Rows.Count <= 0)
            {
                return;
            }

            mergeLinks(table);
        }

        private static void mergeLinks(DataTable table)
        {
            var columnsToRemove = new List<DataColumn>();

            foreach (DataColumn dc in table.Columns)
            {
                // Columns that end in "_url" or "_target" are never treated as base columns.
                var isLinkBase = !dc.ColumnName.EndsWithAnyNoCase("_url", "_target");
                if (!isLinkBase)
                {
                    continue;
                }

                var hasUrl = table.Columns.Contains(dc.ColumnName + "_url");
                var hasTarget = table.Columns.Contains(dc.ColumnName + "_target");

                if (hasUrl || hasTarget)
                {
                    // The list holds base columns; these are kept, and only their "_url" and
                    // "_target" companions are removed later.
                    columnsToRemove.Add(dc);
                }
            }

            foreach (var dc in columnsToRemove)
            {
                var hasUrl = table.Columns.Contains(dc.ColumnName + "_url");
                var hasTarget = table.Columns.Contains(dc.ColumnName + "_target");

                foreach (DataRow row in table.Rows)
                {
                    string linkedValue = DBHelper.ReadFieldString(row[dc.ColumnName]);
                    string url = hasUrl ? DBHelper.ReadFieldString(row[dc.ColumnName + "_url"]) : null;
                    string target = hasTarget ? DBHelper.ReadFieldString(row[dc.ColumnName + "_target"]) : null;

                    if (string.IsNullOrWhiteSpace(linkedValue) && !string.IsNullOrWhiteSpace(url))
                    {
                        // Empty link text falls back to the URL, so the anchor shows the URL
                        // itself.
                        linkedValue = url;
                    }

                    // With neither text nor URL the row is left as it is.
                    if (string.IsNullOrWhiteSpace(linkedValue) && string.IsNullOrWhiteSpace(url))
                    {
                        continue;
                    }

                    if (!string.IsNullOrWhiteSpace(linkedValue) && !string.IsNullOrWhiteSpace(url) && !string.IsNullOrWhiteSpace(target))
                    {
                        // Example: text "Home", URL "a.html" and target "_blank" become <a
                        // href="a.html" target="_blank">Home</a>. Without a target, the next
                        // branch gives <a href="a.html">Home</a>. Text without a URL keeps its
                        // plain value, and a target alone is ignored.
                        row[dc] = "<a href=\"" + url + "\" target=\"" + target + "\">" + linkedValue + "</a>";
                    }
                    else if (!string.IsNullOrWhiteSpace(linkedValue) && !string.IsNullOrWhiteSpace(url))
                    {
                        row[dc] = "<a href=\"" + url + "\">" + linkedValue + "</a>";
                    }
                }
            }

            foreach (var dc in columnsToRemove)
            {
                var hasUrl = table.Columns.Contains(dc.ColumnName + "_url");
                var hasTarget = table.Columns.Contains(dc.ColumnName + "_target");
                // The helper columns are dropped only after every row has been rewritten, because
                // the rewrite reads them.
                if (hasUrl)
                {
                    table.Columns.Remove(dc.ColumnName + "_url");
                }

                if (hasTarget)
                {
                    table.Columns.Remove(dc.ColumnName + "_target");
                }
            }
        }
    }
}
