using ZetaLongPaths;

namespace NorvoFen.LegacyRuntimeBase.TemporaryFiles
{
  /// <summary>
  /// Provides methods for quickly creating temporary files.
  /// </summary>
  public static class TemporaryFileHelper
  {
    /// <summary>
    /// Creates temporary file in windows temp folder from the content specified and return its full path.
    /// </summary>
    /// <param name="content">The file content.</param>
    /// <param name="extension">The file extension.</param>
    /// <returns>
    /// Path to the temporary file.
    /// </returns>
    public static string CreateFromContentWithExtension(string content, string extension)
    {
      // The name is a new GUID plus the extension with its dots trimmed, so "txt" and ".txt" both
      // give "<guid>.txt". A null extension throws NullReferenceException. The file is registered
      // with TemporaryFileManager, which deletes it on Clear.
      var file = new TemporaryFile(
        ZlpPathHelper.Combine(
          ZlpPathHelper.GetTempDirectoryPath(),
          System.Guid.NewGuid() + "." + extension.Trim('.')));

      ZlpIOHelper.WriteAllText(file.FilePath.FullName, content);
      return file.FilePath.FullName;
    }

    /// <summary>
    /// Creates temporary file in windows temp folder from the content specified and return its full path.
    /// </summary>
    /// <param name="content">The file content.</param>
    /// <param name="extension">The file extension.</param>
    /// <returns>
    /// Path to the temporary file.
    /// </returns>
    public static string CreateFromContentWithExtension(byte[] content, string extension)
    {
      // Same naming and registration as the string overload.
      var file = new TemporaryFile(
        ZlpPathHelper.Combine(
          ZlpPathHelper.GetTempDirectoryPath(),
          System.Guid.NewGuid() + "." + extension.Trim('.')));

      ZlpIOHelper.WriteAllBytes(file.FilePath.FullName, content);
      return file.FilePath.FullName;
    }
  }
}
