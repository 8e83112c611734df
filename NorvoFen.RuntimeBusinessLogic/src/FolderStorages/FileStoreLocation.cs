/*
 * Describes one file-store location: whether it is a fall-back and which file it points to. The
 * file is either given directly or read from an application setting whose value is expanded by the
 * folder-storage environment and resolved to an absolute path.
 */
using System;
using System.Configuration;
using System.IO;

namespace NorvoFen.RuntimeBusinessLogic.FolderStorages
{
    /// <summary>
    /// Location where file storage file is located
    /// </summary>
    internal sealed class FileStoreLocation
    {
        #region Constructors

        /// <summary>
        /// appSettings is the key of an application setting, not the path itself. An empty key
        /// throws before the configuration is read.
        /// </summary>
        public FileStoreLocation(bool isFallBack, IFolderStorageEnvironment environment, string appSettings)
        {
            if (string.IsNullOrEmpty(appSettings))
            {
                throw new ArgumentNullException("appSettings");
            }

            IsFallBack = isFallBack;
            var val = environment.ExpandCommonUrlParameters(ConfigurationManager.AppSettings[appSettings]);

            // When the setting is missing or expands to an empty string, FilePath stays null, so
            // callers must check it.
            if (!string.IsNullOrEmpty(val))
            {
                // GetFullPath resolves a relative setting value against the process's current
                // directory.
                FilePath = new FileInfo(Path.GetFullPath(val));
            }
        }

        public FileStoreLocation(bool isFallBack, IFolderStorageEnvironment environment, FileInfo filePath)
        {
            IsFallBack = isFallBack;
            FilePath = filePath;
        }
        #endregion

        #region Public properties

        /// <summary>
        /// Location is a fall back location
        /// </summary>
        public bool IsFallBack { get; }

        /// <summary>
        /// File path of location
        /// </summary>
        public FileInfo FilePath { get; }

        #endregion
    }
}
