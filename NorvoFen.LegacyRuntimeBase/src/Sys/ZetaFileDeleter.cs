using System;
using ZetaLongPaths;

namespace NorvoFen.LegacyRuntimeBase.Sys
{
  /// <summary>
  /// Physically deletes file(s) upon disposal.
  /// </summary>
  public sealed class ZetaFileDeleter : IDisposable
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="ZetaFileDeleter"/> class.
    /// </summary>
    /// <param name="filePaths">The file paths.</param>
    public ZetaFileDeleter(params string[] filePaths)
    {
      // A null array is stored as is; FilePath and disposal treat it like an empty list.
      FilePaths = filePaths;
    }

    /// <summary>Gets the file path.</summary>
    public string FilePath
    {
      get 
      { 
        if (FilePaths == null || FilePaths.Length <= 0 )
        {
          return null;
        }

        return FilePaths[0];
      }
    }

    /// <summary>Gets the file paths.</summary>
    public string[] FilePaths { get; private set; }

    /// <summary>Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.</summary>
    public void Dispose()
    {
      // Finalization is suppressed before deleting, so Dispose deletes the files once. Only an
      // undisposed instance falls back to the finalizer, which deletes them on the finalizer
      // thread.
      GC.SuppressFinalize(this);
      doDispose();
    }

    /// <summary>
    /// Does the dispose.
    /// </summary>
    private void doDispose()
    {
      if (FilePaths != null && FilePaths.Length > 0)
      {
        foreach (var fp in FilePaths)
        {
          ZlpSafeFileOperations.SafeDeleteFile(fp);
        }
      }
    }

    /// <summary>
    /// Finalizes an instance of the <see cref="ZetaFileDeleter"/> class.
    /// </summary>
    ~ZetaFileDeleter()
    {
      doDispose();
    }
  }
}
