// NorvoFen.Data (a product assembly that is not in the repository; only 006 uses it): the project database's querier,
// 018's IAdoNetQuerier with the members that 006 calls beside it.
using System;
using NorvoFen.Data.Base;
using Ralvenor.VoyagerLibrary.Data.Base;

namespace NorvoFen.Data.Abstract
{
    public interface IDataQuerier : IAdoNetQuerier, IAdoNetParameterCreator
    {
        IExternalConnectionProvider ExternalConnectionProvider { get; set; }

        void FlushDatabase();

        /// <summary>
        /// Raised after each statement that changed data (ExecuteNonQuery, and the updater's writes).
        /// </summary>
        event EventHandler<DataModifiedEventArgs> DatabaseDataModified;
    }
}
