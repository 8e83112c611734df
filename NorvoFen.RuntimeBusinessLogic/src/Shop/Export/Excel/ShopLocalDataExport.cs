/*
 * Writes the local shop data to an Excel workbook with one worksheet per model type, then appends
 * the worksheets of an Excel export downloaded from the shop backend. A table that fails to load
 * gets a sheet explaining the error, and its message is returned as a warning instead of stopping
 * the export. A cancellation aborts the whole export. A failed remote download is only logged.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using NorvoFen.RuntimeBusinessLogic.Shop.Controllers.Primary;
using NorvoFen.RuntimeBusinessLogic.Shop.Infrastructure;
using NorvoFen.RuntimeBusinessLogic.Shop.RemoteWebApi;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.CommonInterfaces;
using OfficeOpenXml;
using NorvoFen.RuntimeBusinessLogic.Preview;
using Ralvenor.VoyagerLibrary.Common.IO;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Export.Excel
{
    public static class ShopLocalDataExportController
    {
        public static string[] Export(ShopLocalDataExportInformation information)
        {
            var context = information.ShopContext;
            var c = information.Cancelable;
            var warnings = new List<string>();

            // EPPlus opens the destination file if it already exists, which is why all worksheets
            // are deleted next so only the newly built sheets remain.
            using (var excelPackage = new ExcelPackage(new FileInfo(information.DestinationFilePath.FullName)))
            {
                // With 1-based indexing, Worksheets[1] below is the first sheet.
                excelPackage.Compatibility.IsWorksheets1Based = true;
                
                var wb = excelPackage.Workbook;
                wb.DeleteAllWorksheets();

                // Each call creates one sheet in this order, so the sheet order follows these
                // lines; the remote sheets come last.
                addTable(c, wb, warnings, () => new ShopCategoryController(context).GetAll(null), "Kategorien");
                addTable(c, wb, warnings, () => new ShopArticleController(context).GetAll(null), "Artikel");
                addTable(c, wb, warnings, () => new ShopDiscountController(context).GetAll(null), "Gutscheine");
                addTable(c, wb, warnings, () => new ShopLegalEntityController(context).GetAll(null), "Mandanten");
                addTable(c, wb, warnings, () => new ShopPaymentMethodController(context).GetAll(null), "Zahlungsarten");
                addTable(c, wb, warnings, () => new ShopShipmentCostSetController(context).GetAll(null), "Versandkosten-Sets");
                addTable(c, wb, warnings, () => new ShopShipmentCostController(context).GetAll(null), "Versandkosten");
                addTable(c, wb, warnings, () => new ShopArticleImageController(context).GetAll(null), "Artikelbilder");
                addTable(c, wb, warnings, () => new ShopArticleOptionController(context).GetAll(null), "Artikeloptionen");
                addTable(c, wb, warnings, () => new ShopArticleOptionValueController(context).GetAll(null), "Artikeloptionswerte");
                addTable(c, wb, warnings, () => new ShopArticleVariantController(context).GetAll(null), "Artikelvarianten");
                addTable(c, wb, warnings, () => new ShopArticleAttributeSetController(context).GetAll(null), "Artikelattributsätze");
                addTable(c, wb, warnings, () => new ShopArticleAttributeController(context).GetAll(null), "Artikelattribute");
                addTable(c, wb, warnings, () => new ShopArticleAttributeValueController(context).GetAll(null), "Artikelattributwerte");
                addTable(c, wb, warnings, () => new ShopTextController(context).GetAll(null), "Shop-Texte");
                addTable(c, wb, warnings, () => new ShopOptionValueController(context).GetAll(null), "Shop-Optionswerte");
                // Remote failures produce no entry in the returned warnings, only a log entry.
                addRemoteData(information, wb);

                // Makes the first sheet the active one when the file is opened.
                wb.Worksheets[1].Select();

                // SafeDelete is called on the destination before Save writes the package to that
                // path.
                information.DestinationFilePath.SafeDelete();
                excelPackage.Save();

                return warnings.ToArray();
            }
        }

        /// <summary>
        /// The sheet is added before loading, so every table gets a sheet even when its data fails
        /// to load.
        /// </summary>
        private static void addTable(Cancelable c, ExcelWorkbook wb, List<string> warnings, Func<System.Collections.IList> loadData, string name)
        {
            // Checked before each table so a cancellation stops between sheets.
            CancelHelper.CheckThrowCancel(c);

            var dotNetWorksheet = wb.Worksheets.Add(name);
            try
            {
                var dataTable = DataTableConverter.ConvertToDataTable(loadData());
                // A null conversion result gets an "Info" sheet with a note instead of a table.
                if (dataTable == null)
                {
                    dotNetWorksheet.Cells[1, 1].Value = "Info";
                    dotNetWorksheet.Cells[2, 1].Value = "Keine Daten vorhanden.";
                    dotNetWorksheet.Cells["A1:A2"].AutoFitColumns();
                    dotNetWorksheet.Row(1).Style.Font.Bold = true;
                    return;
                }

                // Row 1 holds the column headers. It is bolded and frozen so it stays visible
                // while scrolling, and A2 is selected as the first data cell.
                dotNetWorksheet.Cells["A1"].LoadFromDataTable(dataTable, true).AutoFitColumns();
                dotNetWorksheet.Row(1).Style.Font.Bold = true;
                dotNetWorksheet.View.FreezePanes(2, 1);
                dotNetWorksheet.Select("A2");
            }
            catch (OperationCanceledException)
            {
                // Rethrown so cancellation ends the export instead of being turned into a warning
                // sheet.
                throw;
            }
            catch (Exception ex)
            {
                // Other failures leave a two-cell sheet with the message, and the message is added
                // to the returned warnings.
                var warning = "Die lokale Shop-Export-Tabelle „" + name + "“ konnte nicht exportiert werden: " + ex.Message;
                warnings.Add(warning);
                LogAndTraceHelper.LogWarn(ex, warning);

                dotNetWorksheet.Cells[1, 1].Value = "ExportWarning";
                dotNetWorksheet.Cells[2, 1].Value = ex.Message;
                dotNetWorksheet.Cells["A1:A2"].AutoFitColumns();
                dotNetWorksheet.Row(1).Style.Font.Bold = true;
            }
        }

        private static void addRemoteData(ShopLocalDataExportInformation information, ExcelWorkbook wb)
        {
            // Any error in creating the caller or downloading the file is logged and the remote
            // sheets are left out.
            byte[] excelBytes;
            try
            {
                var bdCaller = new ShopBackendWebApiCaller(new ShopBackendWebApiCallerInformation
                {
                    Cancelable = information.Cancelable,
                    Project = information.ShopContext,
                    ShopWebApiCallingExecutor = information.ShopWebApiCallingExecutor,
                    LocalWebServerEnvironment = information.LocalWebServerEnvironment
                });
                excelBytes = bdCaller.GetExcelExport().XlsxContent;
            }
            catch (Exception ex)
            {
                LogAndTraceHelper.LogWarn(ex, "Ignoriere Fehler beim Download von Remote-Excel-Export von Shop-Daten.");
                return;
            }

            // The downloaded bytes are loaded into a separate package, and each of its sheets is
            // copied under its own name. This step is outside the try, so errors here reach
            // Export.
            using (var ms = new MemoryStream(excelBytes))
            using (var excelPackage = new ExcelPackage())
            {
                excelPackage.Compatibility.IsWorksheets1Based = true;
                excelPackage.Load(ms);
                foreach (var wsSrc in excelPackage.Workbook.Worksheets)
                {
                    wb.Worksheets.Add(wsSrc.Name, wsSrc);
                }
            }
        }
    }

    /// <summary>
    /// Carries the inputs for Export. ShopContext stays null until Project is set.
    /// </summary>
    public sealed class ShopLocalDataExportInformation
    {
        private WebProject _project;

        public IShopWebApiCallingExecutor ShopWebApiCallingExecutor { get; set; }
        public Cancelable Cancelable { get; set; }

        public WebProject Project
        {
            get { return _project; }
            set
            {
                _project = value;
                // Setting Project always builds a new shop context, so Project must be assigned
                // before Export reads ShopContext.
                ShopContext = _project.CreateShopContext();
            }
        }
        public ShopContext ShopContext { get; private set; }

        public FileInfo DestinationFilePath { get; set; }
        public IPreviewOutputWebServerEnvironment LocalWebServerEnvironment { get; set; }
    }
}
