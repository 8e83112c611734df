/*
 * Helpers for TabularDataColumnModel: an emptiness test, copying, type parsing, list-value
 * splitting, array comparison and building reorder mappings from old/new column pairs. The reorder
 * mappings feed TabularDataController.ReorderColumnContent, which moves stored cell values to the
 * columns' new positions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ralvenor.VoyagerLibrary.Tools;
using NorvoFen.RuntimeBase.Sys;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Specialized.TabularData
{
    public static class TabularDataColumnModelExtensions
    {
        #region Public Methods (4) 

        public static bool IsEmpty(this TabularDataColumnModel model)
        {
            // A column with no name counts as empty, whatever its other fields hold.
            return string.IsNullOrEmpty(model.Name);
        }

        public static TabularDataColumnModel Clone(this TabularDataColumnModel model)
        {
            // A field-by-field copy; every field is a value type or a string.
            return new TabularDataColumnModel
                {
                    Width = model.Width,
                    Index = model.Index,
                    Name = model.Name,
                    FixWidth = model.FixWidth,
                    HtmlAttributes = model.HtmlAttributes,
                    MultiLine = model.MultiLine,
                    RawListValues = model.RawListValues,
                    Type = model.Type,
                };
        }

        public static TabularDataColumnType GetRealType(this TabularDataColumnModel model)
        {
            TabularDataColumnType result;
            // A null model, or a type string that is null or not recognized, falls back to Text;
            // matching ignores case.
            if (model == null ||
                !Enum.TryParse(model.Type, true, out result))
            {
                return TabularDataColumnType.Text;
            }

            return result;
        }

        public static IEnumerable<string> GetListValues(this TabularDataColumnModel model)
        {
            var list = new List<string>();
            if (!string.IsNullOrEmpty(model?.RawListValues))
            {
                // Entries are split on ";", trimmed, and any that end up empty are dropped; for
                // example "a; b;; " gives "a" and "b".
                var split = model.RawListValues.SplitRemoveEmpty(new[] { ";" });

                list.AddRange(split.Select(s => s.Trim())
                    .Where(t => !string.IsNullOrEmpty(t)));
            }

            // Always returns a new array, which is empty for a null model or blank list text.
            return list.ToArray();
        }

        public static bool IsSameAs(this TabularDataColumnModel[] one, TabularDataColumnModel[] two)
        {
            // Two null arrays count as the same; one null array or a difference in length does
            // not.
            if (one == null &&
                two == null)
            {
                return true;
            }

            if (one == null ||
                two == null ||
                one.Length != two.Length)
            {
                return false;
            }

            // Columns are compared at the same position, so the same columns in a different order
            // do not match.
            return !one.Where((t, i) => !IsSameAs(t, two[i])).Any();
        }

        private static bool IsSameAs(this TabularDataColumnModel one, TabularDataColumnModel two)
        {
            if (one == null &&
                two == null)
            {
                return true;
            }

            if (one == null ||
                two == null)
            {
                return false;
            }

            // Null strings count as equal to empty strings, so a column with a null name matches
            // one whose name is "".
            return one.FixWidth == two.FixWidth &&
                one.MultiLine == two.MultiLine &&
                (one.HtmlAttributes ?? string.Empty) == (two.HtmlAttributes ?? string.Empty) &&
                one.Index == two.Index &&
                (one.Name ?? string.Empty) == (two.Name ?? string.Empty) &&
                (one.RawListValues ?? string.Empty) == (two.RawListValues ?? string.Empty) &&
                (one.Type ?? string.Empty) == (two.Type ?? string.Empty) &&
                one.Width == two.Width;
        }

        public static IList<ColumnReorderMapping> GetColumnReorderMappingsOldToNewIndex(this TabularDataColumnOldNewModel[] columns)
        {
            // A pair with no Old column gets -1 and is dropped, so only columns that existed
            // before are mapped; New must not be null. For example, Old index 2 and New index 0
            // give the mapping 2 → 0.
            return columns.Select(map => new ColumnReorderMapping
                {
                    OldIndex = map.Old?.Index ?? -1,
                    NewIndex = map.New.Index,
                })
                .Where(map => map.OldIndex >= 0)
                .ToList();
        }

        #endregion Public Methods 
    }
}
