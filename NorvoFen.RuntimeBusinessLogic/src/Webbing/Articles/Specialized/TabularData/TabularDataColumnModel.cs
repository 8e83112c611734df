/*
 * Describes one table column: zero-based index, name, type text, width, fixed-width and multi-line
 * flags, extra HTML attributes and semicolon-separated list values. TabularDataController reads
 * and writes each of these.
 */
using System.Diagnostics;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Specialized.TabularData
{
    [DebuggerDisplay("{Index}. {Name} ({Type})")]
    public class TabularDataColumnModel
    {
        #region AutoProperties (8) 

        public int Index { get; set; }

        public string Name { get; set; }

        public string Type { get; set; }

        public int Width { get; set; }

        public bool FixWidth { get; set; }

        public bool MultiLine { get; set; }

        public string HtmlAttributes { get; set; }

        public string RawListValues { get; set; }

        #endregion AutoProperties 
    }
}
