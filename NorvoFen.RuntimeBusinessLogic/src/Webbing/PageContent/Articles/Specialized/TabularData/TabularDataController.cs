/*
 * Reads and writes a table's settings, columns, row count and cell values as flat entries of a
 * StringObjectDictionary. Each key is the field name followed by "-td-" and a suffix. Column keys
 * such as "-td-colName-1" and cell keys "-td-cellValue-{row}-{column}" are numbered from one,
 * while the models carry zero-based indexes. ReorderColumnContent combines the row and cell
 * getters with PutTabularDataCells to move cell values after columns are rearranged.
 */
using System.Collections.Generic;
using System.Linq;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions;
using ZetaShortPaths;
using Ralvenor.VoyagerLibrary.Common;


namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Specialized.TabularData
{
    public static class TabularDataController
    {
        /// <summary>
        /// Reads only the table-wide attributes and the head flag. Columns stays null here and is
        /// read separately through GetTabularDataColumns.
        /// </summary>
        public static TabularDataModel GetTabularData(StringObjectDictionary values, string fieldName)
        {
            return new TabularDataModel()
            {
                HtmlAttributesTable = ConvertHelper.ToString(values[fieldName + "-td-htmlAttributesTable"]),
                HtmlAttributesHeadRow = ConvertHelper.ToString(values[fieldName + "-td-htmlAttributesHeadRow"]),
                HtmlAttributesHeadCells = ConvertHelper.ToString(values[fieldName + "-td-htmlAttributesHeadCells"]),
                HtmlAttributesEvenRows = ConvertHelper.ToString(values[fieldName + "-td-htmlAttributesEvenRows"]),
                HtmlAttributesOddRows = ConvertHelper.ToString(values[fieldName + "-td-htmlAttributesOddRows"]),
                HtmlAttributesCells = ConvertHelper.ToString(values[fieldName + "-td-htmlAttributesCells"]),
                ShowTableHead = ConvertHelper.ToBoolean(values[fieldName + "-td-showHead"]),
            };
        }

        /// <summary>
        /// Builds the same settings from style defaults, using key names without the field prefix,
        /// and also reads the column list. A null defaults sequence short-circuits every lookup, so
        /// Columns ends up null.
        /// </summary>
        public static TabularDataModel GetTabularDataDefaults(IEnumerable<StyleDefault> defaults)
        {
            var arr = defaults?.ToArray();
            return new TabularDataModel()
            {
                HtmlAttributesTable = ConvertHelper.ToString(arr?.GetDefault("htmlAttributesTable")),
                HtmlAttributesHeadRow = ConvertHelper.ToString(arr?.GetDefault("htmlAttributesHeadRow")),
                HtmlAttributesHeadCells = ConvertHelper.ToString(arr?.GetDefault("htmlAttributesHeadCells")),
                HtmlAttributesEvenRows = ConvertHelper.ToString(arr?.GetDefault("htmlAttributesEvenRows")),
                HtmlAttributesOddRows = ConvertHelper.ToString(arr?.GetDefault("htmlAttributesOddRows")),
                HtmlAttributesCells = ConvertHelper.ToString(arr?.GetDefault("htmlAttributesCells")),
                ShowTableHead = ConvertHelper.ToBoolean(arr?.GetDefault("showHead")),
                Columns = arr?.GetDefaultObjectList<TabularDataColumnModel>("columns").ToArray()
            };
        }

        /// <summary>
        /// Rows carry no data of their own, and only the stored count is read. A count of 3 yields
        /// rows indexed 0, 1 and 2.
        /// </summary>
        public static TabularDataRowModel[] GetTabularDataRows(StringObjectDictionary values, string fieldName)
        {
            var count = ConvertHelper.ToInt32(values[fieldName + "-td-rowCount"]);
            var list = new List<TabularDataRowModel>();
            for (var i = 0; i < count; i++)
            {
                list.Add(new TabularDataRowModel()
                {
                    Index = i
                });
            }

            return list.ToArray();
        }

        /// <summary>
        /// The zero-based column i is read from key number i + 1, so the first column's name sits
        /// at fieldName plus "-td-colName-1".
        /// </summary>
        public static TabularDataColumnModel[] GetTabularDataColumns(StringObjectDictionary values, string fieldName)
        {
            var count = ConvertHelper.ToInt32(values[fieldName + "-td-columnCount"]);
            var list = new List<TabularDataColumnModel>();
            for (var i = 0; i < count; i++)
            {
                list.Add(new TabularDataColumnModel()
                {
                    Index = i,
                    Name = ConvertHelper.ToString(values[fieldName + makeField("-td-colName-{0}", i + 1)]),
                    Type = ConvertHelper.ToString(values[fieldName + makeField("-td-colType-{0}", i + 1)]),
                    Width = ConvertHelper.ToInt32(values[fieldName + makeField("-td-colWidth-{0}", i + 1)]),
                    FixWidth = ConvertHelper.ToBoolean(values[fieldName + makeField("-td-colFixWidth-{0}", i + 1)]),
                    MultiLine = ConvertHelper.ToBoolean(values[fieldName + makeField("-td-colMultiLine-{0}", i + 1)]),
                    HtmlAttributes =
                        ConvertHelper.ToString(values[fieldName + makeField("-td-colHtmlAttributes-{0}", i + 1)]),
                    RawListValues = ConvertHelper.ToString(values[fieldName + makeField("-td-colRawListValues-{0}", i + 1)])
                });
            }

            return list.ToArray();
        }

        /// <summary>
        /// Moves every row's cell values to their columns' new positions. Each row is read using
        /// the stored column count and padded with empty cells up to the number of column pairs. It
        /// is then copied into a fresh row of the same length, so a position that no mapping
        /// targets stays empty.
        /// </summary>
        public static void ReorderColumnContent(TabularDataColumnOldNewModel[] columns, StringObjectDictionary values, string fieldName)
        {
            var mappings = columns.GetColumnReorderMappingsOldToNewIndex();
            if (mappings != null && mappings.Count > 0)
            {
                foreach (var row in GetTabularDataRows(values, fieldName))
                {
                    var cells = GetTabularDataCells(values, fieldName, row.Index).ToList();
                    // Padding makes every index below columns.Length valid for the lookups below.
                    // With two stored cells and three pairs, a third empty cell is added.
                    while (cells.Count < columns.Length)
                    {
                        cells.Add(new TabularDataCellModel());
                    }
                    var emptyNewCells = new List<TabularDataCellModel>();
                    while (emptyNewCells.Count < cells.Count)
                    {
                        emptyNewCells.Add(new TabularDataCellModel());
                    }
                    // For example, mappings 0→1 and 1→0 swap the first two cells, and a third cell
                    // that no mapping targets stays empty.
                    foreach (var mapping in mappings)
                    {
                        emptyNewCells[mapping.NewIndex] = cells[mapping.OldIndex];
                    }

                    // Writing removes the keys of empty cells, so a cell that was moved away
                    // leaves no old value at its former key.
                    PutTabularDataCells(values, fieldName, emptyNewCells, row.Index);
                }
            }
        }

        /// <summary>
        /// Reads one string cell for each stored column. The zero-based rowIndex becomes a
        /// one-based row number in the key, so row 0, column 0 reads "-td-cellValue-1-1".
        /// </summary>
        public static TabularDataCellModel[] GetTabularDataCells(StringObjectDictionary values, string fieldName, int rowIndex)
        {
            var count = ConvertHelper.ToInt32(values[fieldName + "-td-columnCount"]);
            var list = new List<TabularDataCellModel>();
            for (var i = 0; i < count; i++)
            {
                list.Add(new TabularDataCellModel()
                {
                    Value = ConvertHelper.ToString(values[fieldName + makeField("-td-cellValue-{0}-{1}", rowIndex + 1, i + 1)])
                });
            }

            return list.ToArray();
        }

        /// <summary>
        /// Writes the table-wide settings back under the same keys GetTabularData reads. Columns is
        /// not written here.
        /// </summary>
        public static void PutTabularData(StringObjectDictionary values, string fieldName, TabularDataModel model)
        {
            values[fieldName + "-td-htmlAttributesTable"] = model.HtmlAttributesTable;
            values[fieldName + "-td-htmlAttributesHeadRow"] = model.HtmlAttributesHeadRow;
            values[fieldName + "-td-htmlAttributesHeadCells"] = model.HtmlAttributesHeadCells;
            values[fieldName + "-td-htmlAttributesEvenRows"] = model.HtmlAttributesEvenRows;
            values[fieldName + "-td-htmlAttributesOddRows"] = model.HtmlAttributesOddRows;
            values[fieldName + "-td-htmlAttributesCells"] = model.HtmlAttributesCells;
            values[fieldName + "-td-showHead"] = model.ShowTableHead;
        }

        /// <summary>
        /// Stores only the row count. Cells are written per row through PutTabularDataCells.
        /// </summary>
        public static void PutTabularDataRows(StringObjectDictionary values, string fieldName,
            IEnumerable<TabularDataRowModel> model)
        {
            values[fieldName + "-td-rowCount"] = model.Count();
        }

        /// <summary>
        /// Writes the column count, then each column's properties under keys numbered from 1 in
        /// sequence order. The model's own Index is not used for the key.
        /// </summary>
        public static void PutTabularDataColumns(StringObjectDictionary values, string fieldName,
            IEnumerable<TabularDataColumnModel> model)
        {
            var list = model.ToArray();
            values[fieldName + "-td-columnCount"] = list.Length;
            var i = 1;
            foreach (var col in list)
            {
                values[fieldName + makeField("-td-colName-{0}", i)] = col.Name;
                values[fieldName + makeField("-td-colType-{0}", i)] = col.Type;
                values[fieldName + makeField("-td-colWidth-{0}", i)] = col.Width;
                values[fieldName + makeField("-td-colFixWidth-{0}", i)] = col.FixWidth;
                values[fieldName + makeField("-td-colMultiLine-{0}", i)] = col.MultiLine;
                values[fieldName + makeField("-td-colHtmlAttributes-{0}", i)] = col.HtmlAttributes;
                values[fieldName + makeField("-td-colRawListValues-{0}", i)] = col.RawListValues;

                ++i;
            }
        }

        /// <summary>
        /// Cells are keyed by their position in the sequence. A cell whose value is null or renders
        /// as an empty string has its key removed rather than stored.
        /// </summary>
        public static void PutTabularDataCells(StringObjectDictionary values, string fieldName,
            IEnumerable<TabularDataCellModel> model, int rowIndex)
        {
            var list = model.ToArray();
            var i = 0;
            foreach (var col in list)
            {
                var key = fieldName + makeField("-td-cellValue-{0}-{1}", rowIndex + 1, i + 1);
                if (string.IsNullOrEmpty(col.Value?.ToString()))
                {
                    values.Remove(key);
                }
                else
                {
                    values[key] = col.Value;
                }

                ++i;
            }
        }

        /// <summary>
        /// index2 defaults to 0 and is ignored by single-placeholder formats such as
        /// "-td-colName-{0}".
        /// </summary>
        private static string makeField(string key, int index, int index2 = 0)
        {
            return string.Format(key, index, index2);
        }

        /// <summary>
        /// Tests through StartsWithNoCase whether key begins with the field name plus "-td-". With
        /// fieldName "grid", "grid-td-rowCount" matches and "grid-token-1" does not.
        /// </summary>
        public static bool Matters(string fieldName, string key)
        {
            return key.StartsWithNoCase(fieldName + "-td-");
        }
    }
}
