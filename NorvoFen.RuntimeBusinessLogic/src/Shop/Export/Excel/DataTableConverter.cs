/*
 * Turns a list of objects into a DataTable, taking one column per property of the first item's
 * runtime type and one row per item.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;


namespace NorvoFen.RuntimeBusinessLogic.Shop.Export.Excel
{
  public static class DataTableConverter
  {
    public static DataTable ConvertToDataTable(IList data)
    {
      // A null or empty list returns null, not an empty table, because there is no first item to
      // take the columns from.
      if (data == null || data.Count <= 0)
      {
        return null;
      }

      var properties = TypeDescriptor.GetProperties(data[0].GetType());
      var dataTable = new DataTable();
      foreach (PropertyDescriptor prop in properties)
      {
        // Nullable property types are unwrapped, so an int? property becomes an int column, since
        // a DataTable column cannot be typed as Nullable.
        dataTable.Columns.Add(prop.Name, Nullable.GetUnderlyingType(prop.PropertyType) ?? prop.PropertyType);
      }

      foreach (var item in data)
      {
        var row = dataTable.NewRow();
        foreach (PropertyDescriptor prop in properties)
        {
          // Null property values are stored as DBNull.Value, which is what a DataTable uses for an
          // empty cell.
          row[prop.Name] = prop.GetValue(item) ?? DBNull.Value;
        }
        dataTable.Rows.Add(row);
      }

      return dataTable;
    }
  }
}
