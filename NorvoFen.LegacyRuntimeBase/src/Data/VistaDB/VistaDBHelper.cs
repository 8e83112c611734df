using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;

using VistaDB.Provider;
using VistaDB.DDA;

using ZetaLongPaths;

namespace NorvoFen.LegacyRuntimeBase.Data.VistaDB
{
    public static class VistaDBHelper
    {
        /// <summary>
        /// Closes all VistaDB connections and frees allocated resources. The user has to ensure carefully that no other threads access any of the
        /// database files during cleanup.
        /// This method must be used before a database file that is potentially open is to be deleted.
        /// </summary>
        /// <param name="databaseFilePath">The file path of the database file to close and to pack.</param>
        public static void CloseVistaDB(string databaseFilePath)
        {
            // Engine connections and pools are cleared twice here and twice again after packing,
            // so each pass catches what the previous one released.
            VistaDBEngine.Connections.Clear();
            VistaDBConnection.ClearAllPools();

            VistaDBEngine.Connections.Clear();
            VistaDBConnection.ClearAllPools();

            // Packing is skipped when the file is missing, so a path that was already deleted does
            // not throw.
            if (ZlpSafeFileOperations.SafeFileExists(databaseFilePath))
                VistaDBConnection.PackDatabase(databaseFilePath);

            VistaDBEngine.Connections.Clear();
            VistaDBConnection.ClearAllPools();

            VistaDBEngine.Connections.Clear();
            VistaDBConnection.ClearAllPools();
        }
    }
}
