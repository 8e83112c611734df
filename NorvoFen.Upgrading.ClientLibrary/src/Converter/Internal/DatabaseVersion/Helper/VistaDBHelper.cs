/*
 * Clears VistaDB engine connections and connection pools twice before and twice after an optional
 * pack of the given database file. The pack happens only when SafeFileExists reports that the path
 * exists.
 */
using VistaDB.DDA;
using VistaDB.Provider;
using ZetaShortPaths;

namespace NorvoFen.Upgrading.ClientLibrary.Converter.Internal.DatabaseVersion.Helper;

public static class VistaDBHelper
{
    #region Public methods

    public static void CloseVistaDB(string databaseFilePath = null)
    {
        VistaDBEngine.Connections.Clear();
        VistaDBConnection.ClearAllPools();
        VistaDBEngine.Connections.Clear();
        VistaDBConnection.ClearAllPools();

        if(ZspSafeFileOperations.SafeFileExists(databaseFilePath))
            VistaDBConnection.PackDatabase(databaseFilePath);

        VistaDBEngine.Connections.Clear();
        VistaDBConnection.ClearAllPools();
        VistaDBEngine.Connections.Clear();
        VistaDBConnection.ClearAllPools();
    }

    #endregion Public methods
}
