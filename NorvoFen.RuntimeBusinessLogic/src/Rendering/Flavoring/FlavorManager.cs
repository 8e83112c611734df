/*
 * Picks which of a project's two base folders, preview or output, a render run writes to, based on
 * the output flavor held in its StoreInformation.
 */
using System;
using System.IO;

using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring
{
  internal class FlavorManager
  {
    #region fields

    WebProject project;

    #endregion


    #region ctors

    public FlavorManager(WebProject project)
    {
      this.project = project;
    }

    #endregion


    #region public API

    public DirectoryInfo GetOutputOrPreviewBaseFolderPath(StoreInformation storeInformation)
    {
      // A null storeInformation reaches default and throws. So does any flavor other than exactly
      // Preview or Output, such as a combined flag value.
      switch (storeInformation?.OutputFlavor)
      {
        case OutputFlavor.Preview:
          return project.SettingsOutput.GetPreviewBaseFolder();

        case OutputFlavor.Output:
          return project.SettingsOutput.GetOutputBaseFolder();

        default:
          throw new ArgumentException(string.Format(
            Properties.Resources.FlavorManager_GetOutputBaseFolderPaths_Unexpected, storeInformation?.OutputFlavor),
            nameof(storeInformation));
      }
    }

    #endregion
  }

}
