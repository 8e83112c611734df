using System;
using ZetaLongPaths;

namespace NorvoFen.LegacyRuntimeBase.TemporaryFiles
{
  /// <summary>
  /// Defines a temporary file.
  /// </summary>
  public class TemporaryFile : ITemporaryFile
  {
    /// <summary>The file path of the temporary file.</summary>
    private readonly string _filePath;

    /// <summary>
    /// Initializes a new instance of the <see cref="TemporaryFile"/> class.
    /// </summary>
    /// <param name="filePath">The file path. File need not exist.</param>
    public TemporaryFile(ZlpFileInfo filePath) : this(filePath == null ? null : filePath.FullName)
    {
    }

    /// <summary>Specifies creation time</summary>
    private readonly DateTime _created = DateTime.Now;

    /// <summary>
    /// Initializes a new instance of the <see cref="TemporaryFile"/> class.
    /// </summary>
    /// <param name="filePath">The file path.</param>
    /// <exception cref="ArgumentNullException"></exception>
    public TemporaryFile(string filePath)
    {
      // A null ZlpFileInfo arrives here as a null path and is rejected the same way.
      if (filePath == null)
      {
        throw new ArgumentNullException("filePath");
      }

      _filePath = filePath;
      // Every instance registers with the manager at construction, even if the file is never
      // created, so TemporaryFileManager.Clear deletes it later.
      TemporaryFileManager.Instance.Remember(this);
    }

    /// <summary>
    /// Gets the file path.
    /// </summary>
    /// <value>The file path.</value>
    public ZlpFileInfo FilePath
    {
      get
      {
        return new ZlpFileInfo(_filePath);
      }
    }

    /// <summary>Gets the creation date.</summary>
    public DateTime Created
    {
      // Local time, captured when the instance was constructed.
      get { return _created; }
    }

    /// <summary>
    /// Deletes this temporary file.
    /// </summary>
    public void Delete()
    {
      ZlpSafeFileOperations.SafeDeleteFile(_filePath);
    }
  }
}
