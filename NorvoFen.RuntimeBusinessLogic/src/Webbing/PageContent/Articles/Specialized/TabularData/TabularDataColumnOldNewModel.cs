/*
 * Pairs a column description before an edit with the one after. Either side may be null, and the
 * two private strings only feed the debugger display.
 */
using System.Diagnostics;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Specialized.TabularData
{
    [DebuggerDisplay("Old {OldString} → New {NewString}")]
    public class TabularDataColumnOldNewModel
    {
        public TabularDataColumnModel Old { get; init; }
        public TabularDataColumnModel New { get; init; }
        private string OldString => Old != null ? $"{Old.Index} {Old.Name} ({Old.Type})" : "(null)";
        private string NewString => New != null ? $"{New.Index} {New.Name} ({New.Type})" : "(null)";
    }
}
