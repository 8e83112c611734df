/*
 * Copies a project database of any supported type into a new VistaDB file in the temp directory.
 * The constructor picks the source move configuration from the database type. DoBackup builds the
 * destination path and its VistaDB configuration, and coreDoBackup runs a ProjectMover between the
 * two. The returned file belongs to the caller, which has to close and delete it.
 */
using System;
using Ralvenor.VoyagerLibrary.Common.IO;
using Ralvenor.VoyagerLibrary.Data;
using ZetaLongPaths;
using NorvoFen.CommonInterfaces;
using NorvoFen.LegacyRuntimeBase.Data.VistaDB;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.ProjectStorage;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects.Moving;

namespace NorvoFen.LegacyRuntimeBusinessLogic.BackupAndRestore.Backup
{
    internal sealed class BackupDatabaseToAndFromVistaDBController
    {
        private readonly IMoveConfiguration _sourceConfiguration;

        public BackupDatabaseToAndFromVistaDBController(WebDatabaseType databaseType, SmartConnectionString connectionString)
        {
            // Unknown database types throw here, so a controller never exists without a source
            // configuration.
            switch (databaseType)
            {
                case WebDatabaseType.AccessMdb:
                    _sourceConfiguration = new AccessMdbMoveConfiguration().Initialize(connectionString);
                    break;
                case WebDatabaseType.SqlServer:
                    _sourceConfiguration = new SqlServerMoveConfiguration().Initialize(connectionString);
                    break;
                case WebDatabaseType.VistaDB:
                    _sourceConfiguration = new VistaDBMoveConfiguration().Initialize(connectionString);
                    break;
                default:
                    throw new ArgumentOutOfRangeException("databaseType");
            }
        }

        public string DoBackup(Cancelable progress)
        {
            // A fresh Guid plus the VistaDB file extension gives a new name on each call. The
            // extension is read from a ProjectDatabaseInformationVistaDB built with nulls.
            var npDatabaseFile =
                ZlpPathHelper.Combine(ZlpPathHelper.GetTempDirectoryPath(),
                    Guid.NewGuid() + new ProjectDatabaseInformationVistaDB(null, null, null).FixDatabaseFileExtension);
            var vistaDestinationConfiguration =
                ProjectMoveDatabaseHelper.MakeVistaDBMoveConfiguration(npDatabaseFile);

            coreDoBackup(progress, _sourceConfiguration, vistaDestinationConfiguration, npDatabaseFile);
            return npDatabaseFile;
        }

        private static void coreDoBackup(Cancelable progress, IMoveConfiguration sourceConfiguration, IMoveConfiguration destinationConfiguration, string destinationFilePath)
        {
            using var mv = new ProjectMover(sourceConfiguration, destinationConfiguration, destinationFilePath);
            // This runs on every mover step, so a cancel request throws out of Move and the using
            // block disposes the mover.
            mv.Action = (x) => CancelHelper.CheckThrowCancel(progress);
            mv.Move();
        }
    }
}
