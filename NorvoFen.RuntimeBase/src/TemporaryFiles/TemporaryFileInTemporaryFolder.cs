/*
 * Builds a path of the form temp directory, then a "ZP-Temp-" folder named with a new GUID, then
 * the file name, so each instance gets its own folder and the name the caller picks cannot clash
 * with other instances. Each instance is registered with TemporaryFileManager on construction, and
 * Delete removes the whole per-instance folder rather than just the file.
 */
using System;
using System.IO;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBase.TemporaryFiles
{
  public class TemporaryFileInTemporaryFolder : ITemporaryFile
  {
    private readonly string _fullFilePath;

    public TemporaryFileInTemporaryFolder(string desiredFileNameWithExtension)
    {
      if (desiredFileNameWithExtension is null)
      {
        throw new ArgumentNullException(nameof(desiredFileNameWithExtension));
      }

      _fullFilePath =
        ZspPathHelper.Combine(ZspPathHelper.GetTempDirectoryPath(), "ZP-Temp-" + Guid.NewGuid().ToString(),
          desiredFileNameWithExtension);

      TemporaryFileManager.Instance.Remember(this);
    }

    public TemporaryFileInTemporaryFolder()
    {
      // Without a name, the file name is a second GUID with a .bin extension, for example
      // <guid>.bin inside ZP-Temp-<guid>.
      _fullFilePath = ZspPathHelper.Combine(ZspPathHelper.GetTempDirectoryPath(),
        "ZP-Temp-" + Guid.NewGuid().ToString(), Guid.NewGuid().ToString() + ".bin");

      TemporaryFileManager.Instance.Remember(this);
    }

    public void Delete()
    {
      // Deleting the parent directory also removes anything else written next to the file.
      FilePath.Directory.SafeDelete();
    }

    public FileInfo FilePath => new(_fullFilePath);
  }
}
