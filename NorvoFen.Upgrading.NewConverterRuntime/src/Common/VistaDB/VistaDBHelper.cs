/*
 * Clears the VistaDB engine connections and connection pools twice, then packs the database file
 * if it exists, then clears them twice more. For a missing path, only the cleanup runs.
 */
#region Using Directives

#endregion

using VistaDB.DDA;
using VistaDB.Provider;
using ZetaLongPaths;

namespace NorvoFen.Upgrading.NewConverterRuntime.Common.VistaDB
{
	public static class VistaDBHelper
	{
		public static void CloseVistaDB(string databaseFilePath)
		{
			// Global cleanup 
            // as recommended by VistaDB itself
            VistaDBEngine.Connections.Clear();
            VistaDBConnection.ClearAllPools();

            VistaDBEngine.Connections.Clear();
            VistaDBConnection.ClearAllPools();

			if (ZlpSafeFileOperations.SafeFileExists(databaseFilePath))
			{
				VistaDBConnection.PackDatabase(databaseFilePath);
			}

            VistaDBEngine.Connections.Clear();
            VistaDBConnection.ClearAllPools();

            VistaDBEngine.Connections.Clear();
            VistaDBConnection.ClearAllPools();
		}
	}
}
