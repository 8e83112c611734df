/*
 * Describes one table column and adds helpers for it. The helpers test a column for emptiness by
 * name, copy it field by field, parse its type string, and split its semicolon-separated list
 * values. They also compare column arrays position by position and turn old/new column pairs into
 * index mappings for moving cell content.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Ralvenor.VoyagerLibrary.Tools.Text;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Specialized.TabularData
{
    [DebuggerDisplay("{Index}. {Name} ({Type})")]
    public class TabularDataColumnModel
    {
        public int Index { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
        public int Width { get; init; }
        public bool FixWidth { get; init; }
        public bool MultiLine { get; set; }
        public string HtmlAttributes { get; set; }
        public string RawListValues { get; set; }
    }

    public static class TabularDataColumnModelExtensions
    {
        /// <summary>
        /// A column counts as empty when its name is null or empty, whatever its other properties
        /// hold.
        /// </summary>
        public static bool IsEmpty(this TabularDataColumnModel model)
        {
            return string.IsNullOrEmpty(model.Name);
        }

        /// <summary>
        /// Copies every property into a new instance. Width and FixWidth are init-only, so a
        /// changed copy has to be built in an initializer like this one.
        /// </summary>
        public static TabularDataColumnModel Clone(this TabularDataColumnModel model)
        {
            return new TabularDataColumnModel()
            {
                Width = model.Width,
                Index = model.Index,
                Name = model.Name,
                FixWidth = model.FixWidth,
                HtmlAttributes = model.HtmlAttributes,
                MultiLine = model.MultiLine,
                RawListValues = model.RawListValues,
                Type = model.Type
            };
        }

        /// <summary>
        /// Parses Type ignoring case, so "text" and "TEXT" give the same value. A null model, a
        /// null type or an unknown name falls back to Text.
        /// </summary>
        public static TabularDataColumnType GetRealType(this TabularDataColumnModel model)
        {
            if (model == null || !Enum.TryParse<TabularDataColumnType>(model.Type, true, out var result))
            {
                return TabularDataColumnType.Text;
            }

            return result;
        }

        /// <summary>
        /// Splits RawListValues on semicolons, trims each piece and drops blanks. For example, " a;
        /// ;b " yields "a" and "b". A null model or an empty raw value gives an empty array.
        /// </summary>
        public static IEnumerable<string> GetListValues(this TabularDataColumnModel model)
        {
            var list = new List<string>();
            if (!string.IsNullOrEmpty(model?.RawListValues))
            {
                var strings = (model.RawListValues ?? string.Empty).Split(new[] { ";" }, StringSplitOptions.RemoveEmptyEntries);
                list.AddRange(strings.Select(s => s.Trim()).Where(t => !string.IsNullOrEmpty(t)));
            }

            return list.ToArray();
        }

        /// <summary>
        /// Two arrays match when both are null, or when they have the same length and each column
        /// matches the one at the same position. Order matters, so swapped columns compare unequal.
        /// </summary>
        public static bool IsSameAs(this TabularDataColumnModel[] one, TabularDataColumnModel[] two)
        {
            if (one == null && two == null) return true;
            if (one == null || two == null) return false;
            if (one.Length != two.Length) return false;
            return !one.Where((t, i) => !t.IsSameAs(two[i])).Any();
        }

        /// <summary>
        /// Text properties treat null and empty as equal, so a column whose Name is null matches
        /// one whose Name is empty.
        /// </summary>
        private static bool IsSameAs(this TabularDataColumnModel one, TabularDataColumnModel two)
        {
            if (one == null && two == null) return true;
            if (one == null || two == null) return false;
            return one.FixWidth == two.FixWidth
                   && one.MultiLine == two.MultiLine
                   && ((one.HtmlAttributes ?? string.Empty) == (two.HtmlAttributes ?? string.Empty))
                   && one.Index == two.Index
                   && ((one.Name ?? string.Empty) == (two.Name ?? string.Empty))
                   && ((one.RawListValues ?? string.Empty) == (two.RawListValues ?? string.Empty))
                   && ((one.Type ?? string.Empty) == (two.Type ?? string.Empty))
                   && one.Width == two.Width;
        }
        
        /// <summary>
        /// Maps each pair's Old.Index to New.Index and drops pairs with no Old column or a negative
        /// old index. For example, pairs 0→1, 1→0 and null→2 give two mappings. New must be
        /// non-null, or reading New.Index throws.
        /// </summary>
        public static IList<ColumnReorderMapping> GetColumnReorderMappingsOldToNewIndex(
            this TabularDataColumnOldNewModel[] columns)
        {
            var mappings = columns
                .Select(map => new ColumnReorderMapping()
                {
                    OldIndex = map.Old?.Index ?? -1,
                    NewIndex = map.New.Index
                })
                .Where(map => map.OldIndex >= 0)
                .ToList();
            return mappings;
        }
    }
}
