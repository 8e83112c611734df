/*
 * Wraps a caller-supplied path as a temporary file and registers it with the shared
 * TemporaryFileManager as soon as it is constructed; Delete removes only that one file through the
 * safe-delete helper.
 */
using System;
using System.IO;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBase.TemporaryFiles
{
  public class TemporaryFile : ITemporaryFile
  {
    private readonly string _filePath;

    public TemporaryFile(FileInfo filePath) : this(filePath.FullName)
    {
    }

    public TemporaryFile(string filePath)
    {
      _filePath = filePath ?? throw new ArgumentNullException(nameof(filePath));

      TemporaryFileManager.Instance.Remember(this);
    }

    /// <summary>
    /// Returns a new FileInfo on each access, so its cached attributes match the file at the time
    /// of the call.
    /// </summary>
    public FileInfo FilePath => new(_filePath);

    public void Delete()
    {
      ZspSafeFileOperations.SafeDeleteFile(_filePath);
    }
  }
}
