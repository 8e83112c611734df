/*
 * Replaces an object ID with a new one wherever it appears as a whole word in any string column of
 * the local shop database. The code first reads all table data into DataTables and scans every
 * string cell. It collects the cells whose text changes, then writes them back with parameterised
 * updates. All of this happens under one connection lock, with no transaction.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text.RegularExpressions;
using NorvoFen.RuntimeBusinessLogic.Shop.Infrastructure;
using NorvoFen.RuntimeBusinessLogic.Shop.LocalStorage;
using Ralvenor.VoyagerLibrary.Tools.Text;

using SQLite;
using System.Diagnostics;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Dependencies
{
    public sealed class ShopDependencyManager
    {
        private readonly ShopContext _context;

        public ShopDependencyManager(ShopContext context)
        {
            _context = context;
        }

        private SQLiteConnectionWrapperLock GetDbConnection()
        {
            return new ShopLocalStorageController(_context).GetDbConnection();
        }

        public void PropagateObjectIDChange(string oldObjectID, string newObjectID)
        {
            // The word boundaries stop partial matches, so old ID "A1" changes "A1 x" but not
            // "A12". The ID is escaped so regex metacharacters in it are taken literally.
            var r = new Regex(@"\b" + oldObjectID.EscapeRXPattern() + @"\b", RegexOptions.Singleline);
            using (var l = GetDbConnection())
            {
                var conn = l.Conn;
                var tableColumnData = conn.GetAllTables(new[] { "Orders" });
                var updates = new List<UpdateInfo>();
                foreach (DataTable t in tableColumnData.Tables)
                {
                    foreach (DataRow r1 in t.Rows)
                    {
                        foreach (DataColumn c in t.Columns)
                        {
                            // Only string columns can contain the ID as text; other types and null
                            // cells are skipped.
                            if (c.DataType != typeof(string))
                            {
                                continue;
                            }

                            var oldValueObj = r1[c];
                            if (oldValueObj == null || oldValueObj == DBNull.Value)
                            {
                                continue;
                            }

                            var oldValue = (string)oldValueObj;
                            // The new ID is escaped for replacement syntax so a "$" in it is not
                            // read as a group reference.
                            var newValue = r.Replace(oldValue, newObjectID.EscapeRXReplacement());
                            if (oldValue != newValue)
                            {
                                updates.Add(new UpdateInfo
                                {
                                    TableName = t.TableName,
                                    ColumnName = c.ColumnName,
                                    NewValue = newValue,
                                    OldValue = oldValue
                                });
                            }
                        }
                    }
                }

                // The updates run only after the scan, so the DataTables being read are never
                // modified mid-loop. Each update matches by the old full cell value, so every row
                // with that exact value is rewritten, and a repeated entry finds nothing left to
                // change.
                updates.ForEach(info =>
                {
                    conn.Execute($"UPDATE `{info.TableName}` SET `{info.ColumnName}` = ? WHERE `{info.ColumnName}` = ?", info.NewValue, info.OldValue);
                });
            }
        }

        [DebuggerDisplay(@"UPDATE `{TableName}` SET `{ColumnName}` = `{OldValue}` WHERE `{ColumnName}` = `{NewValue}`")]
        private sealed class UpdateInfo
        {
            public string TableName { get; set; }
            public string ColumnName { get; set; }
            public string OldValue { get; set; }
            public string NewValue { get; set; }
        }
    }
}
