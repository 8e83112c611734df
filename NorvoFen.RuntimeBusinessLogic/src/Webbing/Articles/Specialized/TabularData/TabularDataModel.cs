/*
 * Table-wide settings: HTML attribute strings for the table, head row, head cells, even rows, odd
 * rows and cells, plus whether the head row is shown.
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Specialized.TabularData
{
    public class TabularDataModel
    {
        #region AutoProperties (7) 

        public string HtmlAttributesTable { get; set; }

        public string HtmlAttributesHeadRow { get; set; }

        public string HtmlAttributesHeadCells { get; set; }

        public string HtmlAttributesEvenRows { get; set; }

        public string HtmlAttributesOddRows { get; set; }

        public string HtmlAttributesCells { get; set; }

        public bool ShowTableHead { get; set; }

        #endregion AutoProperties 
    }
}
