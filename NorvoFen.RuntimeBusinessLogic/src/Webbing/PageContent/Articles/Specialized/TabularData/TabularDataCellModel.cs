/*
 * Holds the value of a single table cell as read and written by TabularDataController.
 */
using System.Diagnostics;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Specialized.TabularData
{
    [DebuggerDisplay("{Value}")]
    public sealed class TabularDataCellModel
    {
        public object Value { get; set; }
    }
}
