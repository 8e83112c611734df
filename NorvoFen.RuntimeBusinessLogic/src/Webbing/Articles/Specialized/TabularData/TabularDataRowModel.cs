/*
 * A table row known only by its zero-based index; its cells live in the key store.
 */
using System.Diagnostics;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Specialized.TabularData
{
    [DebuggerDisplay("{Index}")]
    public class TabularDataRowModel
    {
        #region AutoProperties (1) 

        public int Index { get; set; }

        #endregion AutoProperties 
    }
}
