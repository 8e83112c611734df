/*
 * Decides whether a layout folder lacks the parts that a usable layout needs. Every overload ends
 * in the path check. That check requires at least one .zptpl file at the top level and both a
 * _media and a templates subfolder. When a variants folder exists, the layout is also incomplete
 * if any variant XML entry has a Length of 1024 or less.
 */
using System.Linq;
using ZetaLongPaths;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.HeaderInformation;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts {
  public static class IncompleteLayoutHelper {
    public static bool IsLayoutIncomplete(LayoutHeaderInformation layout) {
      string layoutFolderPath = layout.BaseFolderPath;
      return IsLayoutIncomplete(layoutFolderPath);
    }

    public static bool IsLayoutIncomplete(string layoutFolderPath) {
      if (ZlpIOHelper.GetFiles(layoutFolderPath, "*.zptpl").Length <= 0 ||
          !ZlpIOHelper.DirectoryExists(ZlpPathHelper.Combine(layoutFolderPath, "_media")) ||
          !ZlpIOHelper.DirectoryExists(ZlpPathHelper.Combine(layoutFolderPath, "templates"))) {
        return true;
      }

      string variantsFolderPath = ZlpPathHelper.Combine(layoutFolderPath, "variants");
      if (ZlpIOHelper.DirectoryExists(variantsFolderPath)) {
        return ZlpIOHelper.GetFiles(variantsFolderPath, "*.xml").Any(variantsFilePath => variantsFilePath.Length <= 1024L);
      }

      return false;
    }

    public static bool IsLayoutIncomplete(WebProject webProject) {
      // A null project, a widget project, or a project without a layout that is both defined and
      // present is reported as complete.
      if (webProject != null && !webProject.IsWidgetWebProject) {
        if (webProject.SettingsLayout.IsLayoutDefined && webProject.SettingsLayout.ExistsLayout) {
          LayoutHeaderInformation header = new LayoutHeaderInformation();
          header.LoadFromFolder(webProject.SettingsLayout.LayoutFolderPath);
          return IsLayoutIncomplete(header);
        }
      }
      return false;
    }
  }
}
