/*
 * Brings VistaDB files in one folder to the .vdbx extension and packs them. If no file needed
 * renaming, it instead probes one existing file with a query and packs it if that fails.
 * didConvert tells the caller whether any file was packed. The returned file is set only in the
 * renaming branch.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using VistaDB.Provider;
using ZetaShortPaths;

namespace NorvoFen.Upgrading.ClientLibrary.Converter.Internal.DatabaseVersion.Helper;

internal static class VistaDBConvertHelper
{
    #region Public methods

    public static FileInfo CheckConvertToVistaDBLatest(DirectoryInfo baseFolderPath, out bool didConvert)
    {
        didConvert = false;

        FileInfo vistaDBDataFilePath = null;
        bool alreadyHasCorrectVistaDBVersion = false;

        // Each .vdb3, .vdb4 and .vdb5 file is given the .vdbx extension. If a .vdbx of that name
        // already exists, the old file stays where it is and the existing .vdbx is packed. With
        // several matches, the last one processed becomes the returned file.
        foreach(var file in ZspSafeFileExtensions.SafeGetFiles(baseFolderPath, "*.vdb3").Union(ZspSafeFileExtensions.SafeGetFiles(baseFolderPath, "*.vdb4")).Union(ZspSafeFileExtensions.SafeGetFiles(baseFolderPath, "*.vdb5")).ToList())
        {
            var newFile = file.ChangeExtension(ProjectDatabaseInformationVistaDB.FixDatabaseFileExtension);

            if(!newFile.SafeExists())
                file.SafeMove(newFile);

            VistaDBConnection.PackDatabase(newFile.FullName);

            alreadyHasCorrectVistaDBVersion = true;

            didConvert = true;

            vistaDBDataFilePath = newFile;
        }

        if(!alreadyHasCorrectVistaDBVersion)
        {
            // The ? wildcard matches one trailing character, so this can pick up, for example, an
            // existing .vdbx file.
            var anyOtherFile = ZspSafeFileExtensions.SafeGetFiles(baseFolderPath, "*.vdb?").FirstOrDefault();

            if(anyOtherFile != null && ZspSafeFileExtensions.SafeExists(anyOtherFile))
            {
                try
                {
                    var vistaDBConnectionStringBuilder = new VistaDBConnectionStringBuilder
                    {
                        DataSource = anyOtherFile.FullName,
                        OpenMode = (VistaDB.VistaDBDatabaseOpenMode)7,
                        Pooling = true
                    };

                    using(var vistaDBCon = new VistaDBConnection(vistaDBConnectionStringBuilder.ConnectionString))
                    {
                        vistaDBCon.Open();

                        // A row count over the Settings table serves as a readability probe. Any
                        // exception, including a missing table or a failed open, leads to packing
                        // the file.
                        using(var vistaDBCmd = new VistaDBCommand("SELECT COUNT(*) FROM [Settings]", vistaDBCon))
                        {
                            vistaDBCmd.ExecuteScalar();
                        }
                    }
                }
                catch(Exception ex)
                {
                    Trace.TraceError($"Simple SELECT failed. Packing VistaDB '{anyOtherFile}' now: {ex.Message}");

                    VistaDBConnection.PackDatabase(anyOtherFile.FullName);

                    didConvert = true;
                }
            }
        }

        // Null when nothing was renamed, even if the probe branch packed a file.
        return vistaDBDataFilePath;
    }

    #endregion Public methods
}
