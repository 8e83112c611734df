/*
 * Holds three query counts fixed at construction and exposes them through virtual read-only
 * properties that satisfy IAdoNetStatisticInformation.
 */
using Ralvenor.VoyagerLibrary.Data.Core;

namespace Ralvenor.VoyagerLibrary.Data.Base
{
    public class AdoNetBaseStatisticInformation : IAdoNetStatisticInformation
    {
        private readonly int _numberOfPerformedQueries;
        private readonly int _numberOfQueriesFromCache;
        private readonly int _numberOfQueriesFromDatabase;

        /// <summary>
        /// Stores each count exactly as given, with no check on sign or that the cache and database
        /// counts sum to the performed count.
        /// </summary>
        public AdoNetBaseStatisticInformation(int numberOfPerformedQueries, int numberOfQueriesFromCache,
                                              int numberOfQueriesFromDatabase)
        {
            _numberOfPerformedQueries = numberOfPerformedQueries;
            _numberOfQueriesFromCache = numberOfQueriesFromCache;
            _numberOfQueriesFromDatabase = numberOfQueriesFromDatabase;
        }

        /// <summary>
        /// A subclass may override these getters, but the backing fields stay readonly.
        /// </summary>
        public virtual int NumberOfPerformedQueries
        {
            get { return _numberOfPerformedQueries; }
        }

        public virtual int NumberOfQueriesFromCache
        {
            get { return _numberOfQueriesFromCache; }
        }

        public virtual int NumberOfQueriesFromDatabase
        {
            get { return _numberOfQueriesFromDatabase; }
        }
    }
}
