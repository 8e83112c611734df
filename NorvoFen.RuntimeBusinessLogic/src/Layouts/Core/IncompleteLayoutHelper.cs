/*
 * Judges whether a layout is incomplete. A layout is incomplete when its folder lacks an "assets"
 * subfolder, or when a folder not named "_shared" has no page template path that can be resolved.
 * The project overload checks only when the project's settings define a layout. A null layout or
 * project counts as complete, and each decision is logged.
 */
namespace NorvoFen.RuntimeBusinessLogic.Layouts.Core;

using System;
using System.IO;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.Common;
using NorvoFen.RuntimeBusinessLogic.Layouts.Templates.Files;
using NorvoFen.RuntimeBusinessLogic.Layouts.Tools;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using ZetaShortPaths;

public static class IncompleteLayoutHelper
{
  public static bool IsLayoutIncomplete(Layout layout)
  {
    LogAndTraceHelper.LogInfo($"Prüfe auf unvollständiges Layout '{layout?.BaseFolderPath}' [1].");


    if (layout == null)
    {
      LogAndTraceHelper.LogInfo("Nein, Layout ist per Definition NICHT unvollständig, weil es NULL ist.");
      return false;
    }


    LogAndTraceHelper.LogInfo($"Prüfe auf unvollständiges Layout '{layout.BaseFolderPath}' [2].");

    DirectoryInfo layoutFolder = layout.BaseFolderPath;
    // A missing "assets" folder alone makes the layout incomplete, and the template lookup below
    // is then skipped.
    bool isIncompleteX = !layoutFolder.CombineDirectory("assets").Exists;
    // A folder named "_shared", in any case, that has an assets folder counts as complete without
    // a template lookup.
    if (!isIncompleteX && !layoutFolder.Name.Equals("_shared", StringComparison.OrdinalIgnoreCase))
    {
      try
      {
        // The returned path is discarded, so only the exception matters. Just
        // ZpRuntimeBusinessLogicException marks the layout incomplete, and any other exception
        // reaches the caller.
        PageTemplateFileManager.GetPageTemplateFilePath(null, layout);
      }
      catch (ZpRuntimeBusinessLogicException)
      {
        isIncompleteX = true;

      }
    }
    LogAndTraceHelper.LogInfo($"Unvollständiges Layout '{layout.BaseFolderPath}'? {isIncompleteX}");

    return isIncompleteX;
  }

  public static bool IsLayoutIncomplete(WebProject webProject)
  {
    LogAndTraceHelper.LogInfo($"Prüfe auf unvollständiges Layout für Web-Projekt '{webProject?.BaseFolderPath}' [1].");
    if (webProject != null)
    {
      var settingsLayout = webProject.SettingsLayout;
      // When no layout is defined, control falls through to the log line and false.
      if (settingsLayout != null && settingsLayout.IsLayoutDefined)
      {
        return IsLayoutIncomplete(webProject.GetLayout());
      }
    }

    LogAndTraceHelper.LogInfo("Nein, Layout ist per Definition NICHT unvollständig, weil Web-Projekt NULL ist, oder kein Layout im Web-Project definiert ist.");
    return false;
  }

}
