using System.Collections.Generic;

namespace NorvoFen.LegacyRuntimeBase.TemporaryFiles
{
  /// <summary>
  /// Manager of all registered temporary files. Singleton.
  /// </summary>
  public class TemporaryFileManager
  {
    /// <summary>
    /// Internal instance.
    /// </summary>
    private static readonly TemporaryFileManager InternalInstance = new TemporaryFileManager();

    /// <summary>
    /// Temporary files list.
    /// </summary>
    private readonly List<ITemporaryFile> _temporaryFiles = new List<ITemporaryFile>();

    /// <summary>
    /// Prevents a default instance of the <see cref="TemporaryFileManager"/> class from being created.
    /// </summary>
    private TemporaryFileManager()
    {
    }

    /// <summary>Gets the instance.</summary>
    /// <value>The instance.</value>
    public static TemporaryFileManager Instance
    {
      get
      {
        return InternalInstance;
      }
    }

    /// <summary>
    /// Keeps track of a temporary file.
    /// </summary>
    /// <param name="file">The temporary file.</param>
    internal void Remember(ITemporaryFile file)
    {
      // Entries are only ever added, never removed.
      _temporaryFiles.Add(file);
    }

    /// <summary>
    /// Physically delete all of the files in the list.
    /// </summary>
    public void Clear()
    {
      // Entries stay in the list after deletion, so a later Clear tries every file again.
      foreach (var file in _temporaryFiles)
      {
        file.Delete();
      }
    }
  }
}
