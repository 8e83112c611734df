/*
 * Closes a loaded, non-empty project's database connections on construction. For SQL CE projects
 * it closes the database file and every pooled connection similar to the project's connection
 * string. For any loaded project it then closes the shop connection pool when the online shop is
 * wanted. On disposal it opens the connection strings held in _connectionStringsToOpen for SQL CE
 * projects. The explicit IDisposable.Dispose and the finalizer both call the private Dispose,
 * which _disposedValue limits to one run.
 */
using System;
using System.Collections.Generic;
using NorvoFen.CommonInterfaces;
using NorvoFen.Data;
using Ralvenor.VoyagerLibrary.Data;
using NorvoFen.RuntimeBusinessLogic.Database;
using NorvoFen.RuntimeBusinessLogic.Shop.Controllers.Primary;
using NorvoFen.RuntimeBusinessLogic.Shop.Infrastructure;
using NorvoFen.RuntimeBusinessLogic.Shop.LocalStorage;
using NorvoFen.RuntimeBusinessLogic.Webbing.ProjectStorage;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.BackupAndRestore.Backup
{
  internal sealed class DatabaseAutoCloseAndOpener : IDisposable
  {
    private readonly WebProject _project;
    private readonly List<SmartConnectionString> _connectionStringsToOpen = new List<SmartConnectionString>();

    private bool _disposedValue = false; // Redundante Aufrufe ermitteln

    public DatabaseAutoCloseAndOpener(WebProject project)
    {
      LogAndTraceHelper.LogInfo($"[{nameof(DatabaseAutoCloseAndOpener)}.{nameof(DatabaseAutoCloseAndOpener)}] C'tor.");
      _project = project;
      var p = _project;
      // A null, unloaded or empty project is left untouched, and its shop connections are not
      // closed either.
      if (p != null && p.IsLoaded && !p.IsEmpty)
      {
        var di = _project.DatabaseInformation;
        if (di != null && di.DatabaseType == WebDatabaseType.SqlCe)
        {
          LogAndTraceHelper.LogInfo($"[{nameof(DatabaseAutoCloseAndOpener)}.{nameof(DatabaseAutoCloseAndOpener)}] Before Closing SQL CE.");
          SqlCeHelper.CloseSqlCe(_project.DatabaseInformation.DatabaseFilePath.FullName, isReadOnly: project?.ReadOnlyMode == ReadOnlyMode.ReadOnly);
          ConnectionPoolGuardingSqlCeConnection.CloseAllSimilar(_project.DatabaseInformation.ConnectionString);
          LogAndTraceHelper.LogInfo($"[{nameof(DatabaseAutoCloseAndOpener)}.{nameof(DatabaseAutoCloseAndOpener)}] Finished closing SQL CE.");
        }
 
        LogAndTraceHelper.LogInfo($"[{nameof(DatabaseAutoCloseAndOpener)}.{nameof(DatabaseAutoCloseAndOpener)}] Before Closing Shop.");
        var scs = new ShopSettingsController(_project.CreateShopContext());
        // Shop pools are closed only when the online shop setting is on, whatever the database
        // type.
        if (scs.WantOnlineShop)
        {
          ShopConnectionPoolGuard.CloseAll();
        }
        LogAndTraceHelper.LogInfo($"[{nameof(DatabaseAutoCloseAndOpener)}.{nameof(DatabaseAutoCloseAndOpener)}] After Closing Shop.");
      }
    }

    private void Dispose()
    {
      // Runs at most once and does nothing without a project. The database type is read again at
      // disposal time, so the open step applies only if the project is SQL CE then.
      if (!_disposedValue && _project != null)
      {
        var di = _project.DatabaseInformation;
        if (di != null && di.DatabaseType == WebDatabaseType.SqlCe)
        {
          foreach (var connectionString in _connectionStringsToOpen)
          {
            ConnectionPoolGuardingSqlCeConnection.OpenAllSimilar(connectionString);
          }
        }
        _disposedValue = true;
      }
    }

    #region Disposable Support

    ~DatabaseAutoCloseAndOpener()
    {
      Dispose();
    }

    void IDisposable.Dispose()
    {
      Dispose();
      // Explicit disposal has already done the work, so the finalizer is suppressed.
      GC.SuppressFinalize(this);
    }

    #endregion
  }
}
