// NorvoFen.Data (a product assembly that is not in the repository; only 006 uses it): what a querier tells
// when a statement changed the project database.
using System;

namespace NorvoFen.Data.Base
{
    public sealed class DataModifiedEventArgs : EventArgs
    {
        public DataModifiedEventArgs(string sql)
        {
            Sql = sql;
        }

        /// <summary>
        /// The statement that ran.
        /// </summary>
        public string Sql { get; }
    }
}
