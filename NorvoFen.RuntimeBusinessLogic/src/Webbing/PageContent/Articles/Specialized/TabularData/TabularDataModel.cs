/*
 * Holds a table's HTML attribute strings for the table, head row, head cells, even rows, odd rows
 * and cells, together with the head flag and the column list.
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Specialized.TabularData
{
    public class TabularDataModel
    {
        public string HtmlAttributesTable { get; set; }
        public string HtmlAttributesHeadRow { get; set; }
        public string HtmlAttributesHeadCells { get; set; }
        public string HtmlAttributesEvenRows { get; set; }
        public string HtmlAttributesOddRows { get; set; }
        public string HtmlAttributesCells { get; set; }
        public bool ShowTableHead { get; set; }

        public TabularDataColumnModel[] Columns { get; set; }
    }
}
