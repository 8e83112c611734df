/*
 * Transfers the database given to the constructor into a new VistaDB file in the temp directory
 * and returns that file's path. The constructor picks a source move configuration from the
 * database type. DoBackup builds a unique temp path and a VistaDB destination configuration for
 * it. coreDoBackup then runs a ProjectMover between the two configurations, passing the progress
 * object in so that cancellation can be checked while the move runs.
 */
namespace NorvoFen.RuntimeBusinessLogic.BackupAndRestore.Backup;

using System;
using Ralvenor.VoyagerLibrary.Common.IO;
using Ralvenor.VoyagerLibrary.Data;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Moving;
using NorvoFen.RuntimeBusinessLogic.Webbing.ProjectStorage;

/// <summary>
/// BackupDatabaseToAndFromVistaDBController.
/// </summary>
internal sealed class BackupDatabaseToAndFromVistaDBController
{
    /// <summary>
    /// Set once in the constructor from the database type and reused by every DoBackup call.
    /// </summary>
    private readonly IMoveConfiguration _sourceConfiguration;

    /// <summary>
    /// Initializes a new instance of the <see cref="BackupDatabaseToAndFromVistaDBController"/> class.
    /// </summary>
    /// <param name="databaseType">Type of the database.</param>
    /// <param name="connectionString">The connection string.</param>
    /// <exception cref="System.ArgumentOutOfRangeException">databaseType</exception>
    public BackupDatabaseToAndFromVistaDBController(
        WebDatabaseType databaseType,
        SmartConnectionString connectionString)
    {
        switch (databaseType)
        {
            case WebDatabaseType.Jet:
                _sourceConfiguration = new AccessMdbMoveConfiguration().Initialize(connectionString);
                break;

            case WebDatabaseType.SqlServer:
                _sourceConfiguration = new SqlServerMoveConfiguration().Initialize(connectionString);
                break;

            case WebDatabaseType.VistaDB:
                _sourceConfiguration = new VistaDBMoveConfiguration().Initialize(connectionString);
                break;

            default:
                // Any other database type is rejected here, so _sourceConfiguration is always set
                // once construction succeeds.
                throw new ArgumentOutOfRangeException(nameof(databaseType));
        }
    }

    /// <summary>
    /// Does the backup.
    /// </summary>
    /// <param name="progress">The progress.</param>
    /// <returns>t.</returns>
    public string DoBackup(Cancelable progress)
    {
        // A new GUID in each call gives every backup its own file name, so repeated calls don't
        // collide in the shared temp directory.
        var tempFilePath = ZetaLongPaths.ZlpPathHelper.Combine(
            ZetaLongPaths.ZlpPathHelper.GetTempDirectoryPath(),
            "ZP-Temp-" + Guid.NewGuid() + ProjectDatabaseInformationVistaDB.FixDatabaseFileExtension);
        var destConfiguration = Webbing.Projects.Moving.ProjectMoveDatabaseHelper.MakeVistaDBMoveConfiguration(
            tempFilePath);
        coreDoBackup(progress, _sourceConfiguration, destConfiguration, tempFilePath);

        // The temp file is not deleted here; the caller gets the path and is responsible for the
        // file afterwards.
        return tempFilePath;
    }

    private static void coreDoBackup(
        Cancelable progress,
        IMoveConfiguration sourceConfiguration,
        IMoveConfiguration destinationConfiguration,
        string destinationFilePath)
    {
        // Action ignores the message it receives and hands progress to
        // CancelHelper.CheckThrowCancel, which is how cancellation reaches the move.
        using var mover = new ProjectMover(
            sourceConfiguration,
            destinationConfiguration,
            destinationFilePath)
        {
            Action = msg => CancelHelper.CheckThrowCancel(progress)
        };
        mover.Move();
    }
}
