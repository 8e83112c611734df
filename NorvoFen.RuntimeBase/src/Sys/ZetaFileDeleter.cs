/*
 * Deletes the given files when the object is disposed, or when it is finalized if Dispose is not
 * called. Null and empty paths are dropped in the constructor.
 */
using System;
using System.Linq;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBase.Sys
{
    public sealed class ZetaFileDeleter : IDisposable
    {
        public ZetaFileDeleter(params string[] filePaths)
        {
            // A null array leaves FilePaths null, which FilePath and deletion treat as having no
            // files.
            FilePaths = filePaths?.Where(fp => !string.IsNullOrEmpty(fp)).ToArray();
        }

        public string? FilePath
        {
            get
            {
                if (FilePaths?.Length > 0)
                    return FilePaths[0];
                return null;
            }
        }

        public string?[]? FilePaths { get; }

        public void Dispose()
        {
            // Suppressing finalization first keeps the finalizer from deleting the files again
            // after an explicit Dispose.
            GC.SuppressFinalize(this);
            doDispose();
        }

        private void doDispose()
        {
            if (FilePaths?.Length > 0)
                foreach (string? filePath in FilePaths)
                    ZspSafeFileOperations.SafeDeleteFile(filePath);
        }

        // Destruktor
        ~ZetaFileDeleter()
        {
            doDispose();
        }
    }
}
