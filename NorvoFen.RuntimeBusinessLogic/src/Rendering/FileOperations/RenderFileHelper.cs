/*
 * Empties a web project's output or preview base folder through SafeDeleteContents; each method
 * looks up the folder in the project's output settings at call time.
 */
using Ralvenor.VoyagerLibrary.Tools;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.FileOperations
{
  public static class RenderFileHelper
  {
    #region public API

    public static void CleanOutputFolder(WebProject webProject)
    {
      webProject.SettingsOutput.GetOutputBaseFolder().SafeDeleteContents();
    }
    
    public static void CleanPreviewFolder(WebProject webProject)
    {
      webProject.SettingsOutput.GetPreviewBaseFolder().SafeDeleteContents();
    }

    #endregion
  }
}
