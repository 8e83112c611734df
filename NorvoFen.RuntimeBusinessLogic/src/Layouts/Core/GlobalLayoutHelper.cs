/*
 * Decides whether a layout is global by checking, without regard to case, whether its base folder
 * path starts with the full path of the global layouts folder.
 */
namespace NorvoFen.RuntimeBusinessLogic.Layouts.Core;

using System;
using NorvoFen.RuntimeBusinessLogic.Layouts.Tools;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using ZetaShortPaths;

public static class GlobalLayoutHelper
{
  public static bool IsGlobalLayout(WebProject webProject, Layout layout)
  {
    if (webProject == null)
        throw new ArgumentNullException(nameof(webProject));

    // A null layout, or one without a base folder, counts as not global.
    if (layout?.BaseFolderPath != null)
      return layout.BaseFolderPath.FullName.StartsWithNoCase(webProject.Context?.GlobalFolderEnvironment?.FolderStorageManager.GlobalLayoutsFolder?.FullName);

    return false;
  }

  public static bool IsGlobalLayout(WebProject webProject)
  {
    return IsGlobalLayout(webProject, webProject.GetLayout());
  }
}
