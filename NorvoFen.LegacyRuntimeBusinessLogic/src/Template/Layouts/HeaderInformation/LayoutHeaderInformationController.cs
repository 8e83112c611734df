/*
 * Gathers header information for the layouts available to the host. Subfolders of an optional
 * extra folder are read first, then subfolders of the host's layouts folder. A subfolder counts
 * only if it is not hidden and holds a meta configuration file. Entries whose name or folder name
 * matches an entry already kept are dropped, so layouts in the extra folder shadow built-in ones.
 * The remaining entries pass through LayoutManager.MarkIfSelectable with a count limit and are
 * sorted before they are returned.
 */
using System;
using System.Collections.Generic;
using ZetaLongPaths;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.HeaderInformation {
  public class LayoutHeaderInformationController {
    private readonly IRuntimeBusinessLogicHost _host;

    public LayoutHeaderInformationController(IRuntimeBusinessLogicHost host) {
      _host = host;
    }

    public LayoutHeaderInformationCollection GetAllLayoutHeaders(string additionalLayoutsFolderPath = null) {
      // Passing Int32.MaxValue gives the selectability step no practical limit.
      return GetAllLayoutHeaders(additionalLayoutsFolderPath, Int32.MaxValue);
    }

    internal LayoutHeaderInformationCollection GetAllLayoutHeaders(string additionalLayoutsFolderPath, int maxCount) {
      var result = new LayoutHeaderInformationCollection();

      /* Do not check for additional layout folder exiting incomplete layout warning messages. Otherwise layouts
       * can be not applied when there is a layout folder with the same name */
      if (!string.IsNullOrEmpty(additionalLayoutsFolderPath) && ZlpIOHelper.DirectoryExists(additionalLayoutsFolderPath)) {
        foreach (ZlpDirectoryInfo layoutInfoFilePath in ZlpIOHelper.GetDirectories(additionalLayoutsFolderPath, "*")) {
          if (IsValidLayoutHeaderFolder(layoutInfoFilePath)) {
            var layoutHeaderInformation = new LayoutHeaderInformation();
            layoutHeaderInformation.LoadFromFolder(layoutInfoFilePath.FullName);
            if (!hasAlready(result, layoutHeaderInformation)) {
              result.Add(layoutHeaderInformation);
            }
          }
        }
      }

      // Because this loop runs second, a built-in layout is skipped when the extra folder already
      // supplied one named "blue", ignoring case, or one with the same folder name.
      foreach (ZlpDirectoryInfo layoutInfoFilePath in _host.LayoutsFolder.GetDirectories()) {
        if (IsValidLayoutHeaderFolder(layoutInfoFilePath)) {
          var layoutHeaderInformation = new LayoutHeaderInformation();
          layoutHeaderInformation.LoadFromFolder(layoutInfoFilePath.FullName);
          if (!hasAlready(result, layoutHeaderInformation)) {
            result.Add(layoutHeaderInformation);
          }
        }
      }

      // The list is converted to ILayout for MarkIfSelectable and rebuilt from what that call
      // returns; the cast back assumes each returned item is still a LayoutHeaderInformation.
      ILayout[] layouts = LayoutManager.MarkIfSelectable(Array.ConvertAll(result.ToArray(), x => (ILayout)x), maxCount);

      result.Clear();
      foreach (ILayout layout in layouts) {
        result.Add((LayoutHeaderInformation)layout);
      }

      // Sorting uses the element type's default ordering and runs after the selectability marking.
      result.Sort();

      return result;
    }

    /// <summary>
    /// This is a linear scan, so building the list is quadratic in the number of layouts; a match
    /// on either the name or the folder name, ignoring case, counts as a duplicate.
    /// </summary>
    private static bool hasAlready(IEnumerable<LayoutHeaderInformation> result, LayoutHeaderInformation layoutHeader) {
      foreach (LayoutHeaderInformation lhi in result) {
        string name = lhi.Name;
        string folderName = lhi.FolderName;
        string laName = layoutHeader.Name;
        string laFolderName = layoutHeader.FolderName;
        if (string.Compare(name, laName, StringComparison.OrdinalIgnoreCase) == 0 ||
            string.Compare(folderName, laFolderName, StringComparison.OrdinalIgnoreCase) == 0) {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Determines whether [is valid layout header folder] [the specified folder path].
    /// </summary>
    /// <param name="folderPath">The folder path.</param>
    /// <returns>
    /// 	<c>true</c> if [is valid layout header folder] [the specified folder path]; otherwise, <c>false</c>.
    /// </returns>
    internal static bool IsValidLayoutHeaderFolder(ZlpDirectoryInfo folderPath) {
      // A folder is valid when <folder>/meta/<ConfigurationFileName> exists and the folder itself
      // is not hidden.
      string filePath = ZlpPathHelper.Combine(folderPath.FullName, "meta", LayoutHeaderInformation.ConfigurationFileName);
      bool fileExists = ZlpIOHelper.FileExists(filePath);
      bool isNoHiddenFolder = ((folderPath.Attributes & ZetaLongPaths.Native.FileAttributes.Hidden) == 0);
      return fileExists && isNoHiddenFolder;
    }
  }
}
