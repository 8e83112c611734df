
/*
 * Extension methods that reload web projects from a base folder and tear them down. Closing stops
 * cache scavenging and closes the project. It then invalidates the memory and SQL caches, clears
 * the web environment's project, closes again and forces an aggressive garbage collection. Last,
 * unless the project is read-only and the close is not hard, it closes the project's database.
 * Closing the database releases its connection guard and compacts it. SQL CE databases also have
 * their file closed and, optionally, every similar pooled connection.
 */
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBase.ThreadPooling;
using NorvoFen.RuntimeBusinessLogic.Database;
using NorvoFen.RuntimeBusinessLogic.Webbing.Misc;
using NorvoFen.RuntimeBusinessLogic.Webbing.ProjectStorage;

using ZetaShortPaths;





namespace NorvoFen.RuntimeBusinessLogic.Webbing.Projects
{
public static class WebProjectCloseAndOpenController {

  /// <summary>
  /// Does nothing when either argument is null; otherwise does a full Load of the folder, whereas
  /// QuickReopenWebProject uses QuickLoad.
  /// </summary>
  public static void ReopenWebProject(this WebProject webProject, string realWebProjectBaseFolder)
  {
    if(webProject==null||realWebProjectBaseFolder==null)
    {
      return;
    }

    webProject.Load(new ZspFileOrDirectoryInfo(realWebProjectBaseFolder));
  }
  public static void QuickReopenWebProject(this WebProject webProject, string realWebProjectBaseFolder)
  {
    if(webProject==null||realWebProjectBaseFolder==null)
    {
      return;
    }

    webProject.QuickLoad(new ZspFileOrDirectoryInfo(realWebProjectBaseFolder));
  }


  public sealed class CloseInfo
  {
    /// <summary>
    /// Defaults to true, so callers that pass no CloseInfo also get the broad SQL CE pool closing.
    /// </summary>
    public bool CloseSimilarDBs { get; set; } = true;
  }

  /// <summary>
  /// Same as FullyCloseWebProject, but run inside ZspSimpleFileAccessProtector.Protect and forcing
  /// the database close even for read-only projects.
  /// </summary>
  public static void FullyCloseWebProjectHard(this WebProject webProject, CloseInfo closeInfo = null)
  {
    ZspSimpleFileAccessProtector.Protect(()=>doFullyCloseWebProject(webProject, hard: true, closeInfo));
  }

  public static void FullyCloseWebProject(this WebProject webProject, CloseInfo closeInfo = null)
  {
    doFullyCloseWebProject(webProject, hard: false, closeInfo);
  }

  private static void doFullyCloseWebProject(WebProject webProject, bool hard, CloseInfo closeInfo)
  {
    if(webProject==null)
    {
      return;
    }

    if(null==closeInfo)
    {
      closeInfo = new CloseInfo();
    }

    // Captured before closing so the database can still be closed if DatabaseInformation is null
    // afterwards.
    ProjectDatabaseInformationBase dbi = webProject.DatabaseInformation;

    if(webProject.HasDataQuerier)
    {
      webProject.DataQuerier?.CacheManager?.StopScavenge();
    }

    webProject.Close(WaitFinishedInfo.MainGroup);

    if(webProject.Context?.CachingEnvironment is var cachingEnvironment && cachingEnvironment != null)
    {
      cachingEnvironment.MemCacheManager?.InvalidateData();
      cachingEnvironment.SqlCacheManager?.InvalidateData();
      if(webProject.Context?.WebEnvironment is var webEnvironment)
      {
        webEnvironment?.Project?.Clear();
        cachingEnvironment.MemCacheManager?.InvalidateData();
        cachingEnvironment.SqlCacheManager?.InvalidateData();
        webEnvironment?.Project?.Clear();
        cachingEnvironment.MemCacheManager?.InvalidateData();
        cachingEnvironment.SqlCacheManager?.InvalidateData();
      }
    }


    webProject.Close(WaitFinishedInfo.MainGroup);

    GCHelper.SafeSimpleCollect(GCHelper.GCOptions.Aggressive);

    // A read-only project closed without hard keeps its database untouched; otherwise the database
    // is closed with the read-only flag passed on.
    if(hard||webProject.ReadOnlyMode!=ReadOnlyMode.ReadOnly)
    {
      // it would take a while before we get here AFTER the previous Close() operation
      //   so we don't need to say Thread.Sleep(2000) !!!!
      FullyCloseDatabase(webProject.DatabaseInformation??dbi, webProject.ReadOnlyMode==ReadOnlyMode.ReadOnly, closeInfo);
    }
  }

  public static void FullyCloseDatabase(this ProjectDatabaseInformationBase dbi, bool isReadOnly, CloseInfo closeInfo = null)
  {
    if(null==closeInfo)
    {
      closeInfo = new CloseInfo();
    }

    if(null!=dbi)
    {
      dbi.SafeCloseConnectionStringGuard(true);
      dbi.CompactDatabase(true);

      // Only SQL CE databases get these extra closings; other database types stop after
      // compaction.
      if(dbi.DatabaseType==WebDatabaseType.SqlCe)
      {
        SqlCeHelper.CloseSqlCe(dbi.DatabaseFilePath?.FullName, isReadOnly);
        if(closeInfo.CloseSimilarDBs)
        {
          // following closings are not very precise but kind
          //   of a fallback in case things don't match

          ConnectionPoolGuardingSqlCeConnection.CloseAllSimilar(dbi.ConnectionString);
          ConnectionPoolGuardingSqlCeConnection.CloseAll();
        }
      }
    }
  }
}


}
