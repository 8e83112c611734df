/*
 * One table cell's text; a cell gets its row and column only from its place in the key store.
 */
using System.Diagnostics;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Specialized.TabularData
{
    [DebuggerDisplay("{Value}")]
    public sealed class TabularDataCellModel
    {
        #region AutoProperties (1) 

        public string Value { get; set; }

        #endregion AutoProperties 
    }
}
