/*
 * Copies a web project's SQL Server or SQL CE database into a new SQL CE file in the temp folder
 * and returns that file's path. The constructor only stores the database type and connection
 * string. The source move configuration is built from them on each read of _sourceConfiguration,
 * and the destination configuration points at the temp file. coreDoBackup hands both
 * configurations to a ProjectMover, and the async variant runs the same synchronous copy on the
 * thread pool.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Ralvenor.VoyagerLibrary.Common.IO;
using NorvoFen.CommonInterfaces;
using NorvoFen.Data;
using Ralvenor.VoyagerLibrary.Data;
using NorvoFen.RuntimeBusinessLogic.Webbing.ProjectStorage;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Moving;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.BackupAndRestore.Backup
{
  internal sealed class BackupDatabaseToAndFromSqlCeController
  {
    private readonly WebDatabaseType _databaseType;

    private readonly SmartConnectionString _connectionString;

    public BackupDatabaseToAndFromSqlCeController(WebDatabaseType databaseType, SmartConnectionString connectionString)
    {
      _databaseType = databaseType;
      _connectionString = connectionString;
    }

    /// <summary>
    /// Builds a fresh configuration on every read. A null connection string or an unsupported
    /// database type therefore surfaces here, at backup time, rather than in the constructor.
    /// </summary>
    private IMoveConfiguration _sourceConfiguration
    {
      get
      {
        if (_connectionString == null)
        {
          throw new ArgumentNullException("connectionString");
        }

        IMoveConfiguration returnValue;

        switch (_databaseType)
        {
          case WebDatabaseType.SqlServer:
            returnValue = new SqlServerMoveConfiguration().Initialize(_connectionString);
            break;
          case WebDatabaseType.SqlCe:
            returnValue = new SqlCeMoveConfiguration().Initialize(_connectionString);
            break;
          default:
            throw new ArgumentOutOfRangeException("databaseType");
        }

        return returnValue;
      }
    }

    /// <summary>
    /// Copy the database from SQL CE to an actual target.
    /// </summary>
    /// <param name="progress">Progress indicator.</param>
    /// <param name="configFilePath">Path to the web project configuration file.</param>
    /// <returns>Path to the backup file.</returns>
    public string DoBackup(Cancelable progress, string configFilePath)
    {
      // The GUID keeps backups apart, giving a name like ZP-Temp-<guid> with the SQL CE extension
      // in the temp folder. Nothing here deletes the file, so it stays for the caller.
      var destinationFilePath = ZspPathHelper.Combine(ZspPathHelper.GetTempDirectoryPath(), $"ZP-Temp-{Guid.NewGuid().ToString()}{ProjectDatabaseInformationSqlCe.FixDatabaseFileExtension}");
      var destinationConfiguration = ProjectMoveDatabaseHelper.MakeSqlCeMoveConfiguration(destinationFilePath, false);

      coreDoBackup(progress, _sourceConfiguration, destinationConfiguration, destinationFilePath, configFilePath);

      return destinationFilePath;
    }

    public async Task<string> DoBackupAsync(Cancelable progress, string configFilePath, CancellationToken cancellationToken)
    {
      cancellationToken.ThrowIfCancellationRequested();
      // DoBackup is synchronous, so the token is only checked before and after it; once running,
      // only the progress callback can stop it. A cancel noticed after it returns throws instead
      // of returning the path.
      var result = await Task.Run(() =>
        {
          cancellationToken.ThrowIfCancellationRequested();
          var returnValue = DoBackup(progress, configFilePath);
          cancellationToken.ThrowIfCancellationRequested();
          return returnValue;
        }, cancellationToken).ConfigureAwait(false);
      return result;
    }

    private static void coreDoBackup(Cancelable progress, IMoveConfiguration sourceConfiguration, IMoveConfiguration destinationConfiguration, string destinationFilePath, string configFilePath)
    {
      using (var projectMover = new ProjectMover(sourceConfiguration, destinationConfiguration, destinationFilePath, configFilePath))
      {
        // The mover calls this hook while it works; it ignores its argument and only passes the
        // progress callback to CheckThrowCancel.
        projectMover.Action = _ =>
          {
            CancelHelper.CheckThrowCancel(progress, null);
            return;
          };
        projectMover.Move();
      }
    }
  }
}
