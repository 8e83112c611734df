using ZetaLongPaths;

namespace NorvoFen.LegacyRuntimeBase.TemporaryFiles
{
  /// <summary>
  /// Provides helper methods for managing files in temporary folder.
  /// </summary>
  public static class TemporaryFileInTemporaryFolderHelper
  {
    /// <summary>
    /// Creates temporary file in windows temp subfolder and returns its full path.
    /// </summary>
    /// <param name="content">The file content.</param>
    /// <param name="fileName">Name of the file.</param>
    /// <returns>Path to the temporary file.</returns>
    public static string CreateFromContentWithExtension(byte[] content, string fileName)
    {
      var file = new TemporaryFileInTemporaryFolder(fileName);

      // The GUID subfolder does not exist yet and has to be created before writing.
      if (!file.FilePath.Directory.Exists)
      {
        file.FilePath.Directory.Create();
      }

      ZlpIOHelper.WriteAllBytes(file.FilePath.FullName, content);
      return file.FilePath.FullName;
    }

    /// <summary>
    /// Creates temporary (sub)folder.
    /// </summary>
    /// <returns>Path to the temporary folder.</returns>
    public static string CreateFolderOnly()
    {
      // The random .bin file is never written. Only its folder is created, and that folder is what
      // Delete later removes.
      var file = new TemporaryFileInTemporaryFolder();

      if (!file.FilePath.Directory.Exists)
      {
        file.FilePath.Directory.Create();
      }

      return file.FilePath.DirectoryName;
    }
  }
}
