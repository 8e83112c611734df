/*
 * Holds the spreadsheet bytes returned by the backend export.
 */
namespace NorvoFen.RuntimeBusinessLogic.Shop.RemoteWebApiModels
{
    public sealed class RemoteWebApiExcelExportModel
    {
        public byte[] XlsxContent
        {
            get;
            set;
        }
    }
}
