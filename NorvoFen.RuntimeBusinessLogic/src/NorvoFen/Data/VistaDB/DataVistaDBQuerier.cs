// NorvoFen.Data (a product assembly that is not in the repository; only 006 uses it): the querier of a project
// database in a VistaDB file, as 006's IDataQuerier; the VistaDB specific work is 015's AdoNetVistaDBQuerier's.
using NorvoFen.Data.Abstract;
using NorvoFen.RuntimeBase.Data.VistaDB;
using Ralvenor.VoyagerLibrary.Data.Base;
using VistaDB.Provider;

namespace NorvoFen.Data.VistaDB
{
    public sealed class DataVistaDBQuerier : DelegatingQuerier<VistaDBCommand, VistaDBConnection, VistaDBDataAdapter, VistaDBParameter, AdoNetVistaDBQuerier>
    {
        public override IAdoNetUpdater CreateUpdater() => new AdoNetVistaDBUpdater(this);
    }
}
