/*
 * Pairs a column's position before a reorder with its position after, so cell values can be moved.
 */
using System.Diagnostics;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Specialized.TabularData
{
    [DebuggerDisplay("Old index {OldIndex} → new index {NewIndex}")]
    public class ColumnReorderMapping
    {
        public int OldIndex { get; set; }
        public int NewIndex { get; set; }
    }
}
