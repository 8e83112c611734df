/*
 * Pairs one column's index before a reorder with its index after it; the debugger shows both.
 */
using System.Diagnostics;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Specialized.TabularData
{
    [DebuggerDisplay("Old index {OldIndex} → new index {NewIndex}")]
    public class ColumnReorderMapping
    {
        public int OldIndex { get; set; }
        public int NewIndex { get; set; }
    }
}
