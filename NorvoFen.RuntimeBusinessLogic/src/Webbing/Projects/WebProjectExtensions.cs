/*
 * Extension helpers around a web project. They read its stored database version, make a read-only
 * duplicate of an open project, and compare and complete paths. They also forward Tbb monitoring
 * pause calls with the project's base folder path.
 */
using System.IO;

using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeTaskBarBuddy;

using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Projects
{
public static class WebProjectExtensions
{
  public static int GetDatabaseVersion(
    this WebProject webProject
  )
  {
    // Reads the DatabaseVersion dynamic setting, passing 0 as the fallback value.
    return ConvertHelper.ToInt32(webProject.SettingsDynamic["DatabaseVersion"], 0);
  }

  public static WebProject SimpleDuplicate(
    this WebProject webProject
  )
  {
    // The duplicate gets a cloned context, which still shares services and options with the
    // original, and is always read-only.
    WebProject result
      = new(WebProjectContextExtensions.Clone(webProject.Context), ReadOnlyMode.ReadOnly);

    // This handler sets Success to true for every open check raised on the duplicate.
    result.Events.CheckOpen.Add((_, e) => { e.Success = true; });

    result.QuickLoad(new ZspFileOrDirectoryInfo(webProject.BaseFolderPath.FullName));

    return result;
  }

  public static bool IsSameLocation(this WebProject one, WebProject two)
  {
    return ZspExtensions.EqualsNoCase(one.BaseFolderPath, two.BaseFolderPath);
  }

  /// <summary>
  /// Null yields null; otherwise the full path goes through the WebProject's string CompletePaths
  /// and is wrapped again.
  /// </summary>
  public static DirectoryInfo? CompletePaths(this WebProject webProject, DirectoryInfo? i)
  {
    return i != null ? new DirectoryInfo(webProject.CompletePaths(i.FullName)) : null;
  }
  public static FileInfo? CompletePaths(this WebProject webProject, FileInfo? i)
  {
    return i != null ? new FileInfo(webProject.CompletePaths(i.FullName)) : null;
  }



  public static void PauseTbbProjectMonitoring(this WebProject webProject)
  {
    // A null project or base folder passes null through to the helper.
    TbbWebProjectPausingHelper.PauseProjectMonitoring(webProject?.BaseFolderPath?.FullName);
  }
  public static void UnpauseTbbProjectMonitoring(this WebProject webProject)
  {
    TbbWebProjectPausingHelper.UnpauseProjectMonitoring(webProject?.BaseFolderPath?.FullName);
  }
  public static bool WantPauseTbbProjectMonitoring(this WebProject webProject)
  {
    return TbbWebProjectPausingHelper.WantPauseProjectMonitoring(webProject?.BaseFolderPath?.FullName);
  }

  public static void CheckThrowTbbProjectMonitoringPaused(string? projectFolderPath)
  {
    TbbWebProjectPausingHelper.CheckThrowProjectMonitoringPaused(projectFolderPath);
  }
  public static void CheckThrowTbbProjectMonitoringPaused(DirectoryInfo? projectFolderPath)
  {
    TbbWebProjectPausingHelper.CheckThrowProjectMonitoringPaused(projectFolderPath?.FullName);
  }
  public static void CheckThrowTbbProjectMonitoringPaused(this WebProject webProject)
  {
    TbbWebProjectPausingHelper.CheckThrowProjectMonitoringPaused(webProject?.BaseFolderPath?.FullName);
  }
}



}
