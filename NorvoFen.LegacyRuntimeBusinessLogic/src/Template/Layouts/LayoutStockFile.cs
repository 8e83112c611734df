/*
 * Wraps one stock media file on disk and maps between its FileInfo and a relative path under a
 * fixed stock-files prefix. Size, change date and a formatted size are read from the file system.
 * A missing file is reported as zero, DateTime.MinValue or an empty string.
 */
using System;
using System.IO;
using System.Windows.Forms;
using NorvoFen.LegacyRuntimeBase.Sys;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts {
    public class LayoutStockFile {
        private readonly FileInfo _filePath;
        /// <summary>
        /// ParseFileNameFromRelativeFilePath and RelativeFilePath both use this prefix, so each
        /// undoes the other.
        /// </summary>
        private static readonly string _relativeFilePrefix = "../_media/stock-files/";
        /// <summary>
        /// -1 means the size has not been read yet. After the first FileSize call the value is
        /// cached for the life of the object, so later changes to the file on disk are not seen.
        /// </summary>
        private int _fileSize = -1;

        public LayoutStockFile(FileInfo filePath) {
            _filePath = filePath;
        }

        public static string ParseFileNameFromRelativeFilePath(string relativeFilePath) {
            if (String.IsNullOrEmpty(relativeFilePath)) {
                return null;
            }
            // The match ignores case, so "../_MEDIA/Stock-Files/logo.png" yields "logo.png". A
            // path equal to the prefix alone yields an empty string, while null, empty or other
            // paths yield null.
            if (!relativeFilePath.StartsWith(_relativeFilePrefix, System.StringComparison.InvariantCultureIgnoreCase)) {
                return null;
            }
            return relativeFilePath.Substring(_relativeFilePrefix.Length);
        }

        public FileInfo FilePath {
            get { return _filePath; }
        }

        public string RelativeFilePath {
            get { return String.Format("{0}{1}", _relativeFilePrefix, FileName); }
        }

        public string FileName {
            get { return FilePath.Name; }
        }

        public int FileSize {
            get {
                if (_fileSize == -1) {
                    FileInfo fi = FilePath;
                    if (fi != null && fi.Exists) {
                        _fileSize = (int)fi.Length;
                    } else {
                        // A missing file caches 0 as well, so the size stays 0 even if the file is
                        // created later.
                        _fileSize = 0;
                    }
                }
                return _fileSize;
            }
        }

        public System.DateTime FileChangeDate {
            get {
                FileInfo fi = FilePath;
                if (fi != null && fi.Exists) {
                    return fi.LastWriteTime;
                }
                return System.DateTime.MinValue;
            }
        }

        public string PrintableFileSize {
            get {
                if (FilePath != null && FilePath.Exists) {
                    return Ralvenor.EnterpriseLibrary.Tools.StringHelper.FormatFileSize(FileSize);
                }
                return String.Empty;
            }
        }
    }
}
