/*
 * Identifies a table row by its zero-based index. Rows hold no other data.
 */
using System.Diagnostics;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Specialized.TabularData
{
    [DebuggerDisplay("{Index}")]
    public class TabularDataRowModel
    {
        public int Index { get; set; }
    }
}
