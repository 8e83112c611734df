/*
 * Removes every worksheet from an EPPlus workbook by deleting at the first two positions until the
 * collection is empty.
 */
using System.Collections.Generic;
using OfficeOpenXml;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Export.Excel
{
  public static class EppExtensions
  {
    public static void DeleteAllWorksheets(this ExcelWorkbook wb)
    {
      var n = 0;
      // The counter limits the loop to 100 passes, so it ends even if the sheet count stops
      // dropping.
      while (wb.Worksheets.Count > 0 && n++ < 100)
      {
        try
        {
          // Both positions are tried and KeyNotFoundException is ignored, so a missing index is
          // skipped.
          wb.Worksheets.Delete(0);
        }
        catch (KeyNotFoundException)
        {
        }

        try
        {
          wb.Worksheets.Delete(1);
        }
        catch (KeyNotFoundException)
        {
        }
      }
    }
  }
}
