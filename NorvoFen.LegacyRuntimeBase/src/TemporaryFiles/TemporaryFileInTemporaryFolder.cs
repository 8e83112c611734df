using System;
using ZetaLongPaths;

namespace NorvoFen.LegacyRuntimeBase.TemporaryFiles
{
  /// <summary>
  /// Specifies a temporary file where a whole temporary folder will be removed upon file deletion request.
  /// </summary>
  public class TemporaryFileInTemporaryFolder : ITemporaryFile
  {
    /// <summary>The full temporary file path</summary>
    private readonly string _fullFilePath;

    /// <summary>
    /// Initializes a new instance of the <see cref="TemporaryFileInTemporaryFolder"/> class.
    /// </summary>
    /// <param name="desiredFileNameWithExtension">The desired file name with extension.</param>
    /// <exception cref="ArgumentNullException"></exception>
    public TemporaryFileInTemporaryFolder(string desiredFileNameWithExtension)
    {
      if (desiredFileNameWithExtension == null)
      {
        throw new ArgumentNullException("desiredFileNameWithExtension");
      }

      // Each instance gets its own GUID-named subfolder of the temp directory, so Delete can
      // remove that whole folder without touching other temporary files. The folder is not created
      // here.
      _fullFilePath = ZlpPathHelper.Combine(ZlpPathHelper.GetTempDirectoryPath(), Guid.NewGuid().ToString(), desiredFileNameWithExtension);

      TemporaryFileManager.Instance.Remember(this);
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="TemporaryFileInTemporaryFolder"/> class.
    /// </summary>
    public TemporaryFileInTemporaryFolder()
    {
      // Both the folder and the file name are random GUIDs.
      _fullFilePath = ZlpPathHelper.Combine(ZlpPathHelper.GetTempDirectoryPath(), Guid.NewGuid().ToString(), Guid.NewGuid() + ".bin");

      TemporaryFileManager.Instance.Remember(this);
    }

    /// <summary>
    /// Deletes temporary file (folder).
    /// </summary>
    public void Delete()
    {
      // Removes the entire containing folder, including anything else written into it.
      ZlpSafeFileOperations.SafeDeleteDirectory(FilePath.Directory);
    }

    /// <summary>
    /// Gets the temporary file object.
    /// </summary>
    /// <value>The file object.</value>
    public ZlpFileInfo FilePath
    {
      get
      {
        return new ZlpFileInfo(_fullFilePath);
      }
    }
  }
}
