using System;
using NorvoFen.RuntimeBusinessLogic.AppHost;
using ZetaLongPaths;
using Ralvenor.VoyagerLibrary.Tools;


namespace NorvoFen.RuntimeBusinessLogic.Template.Layouts.Stocks
{
    #region LayoutStockFile

    /// <summary>
    /// Represents a stock file. A stock file is a file that is located in the web context
    /// /static/_media/ folders.
    /// </summary>
    public class LayoutStockFile
    {
        /// <summary>
        /// Prefix that every stock file's relative path carries. It is also the prefix
        /// ParseFileNameFromRelativeFilePath strips off.
        /// </summary>
        private const string RelativeFilePrefix = "../_media/stock-files/";

        private readonly ZlpFileInfo _filePath;

        /// <summary>
        /// -1 marks the size as not yet read. After the first read, the value is kept even if the
        /// file changes later.
        /// </summary>
        private int _fileSize = -1;


        /// <summary>
        /// Gets the web-file-path to the stock-file.
        /// </summary>
        public ZlpFileInfo FilePath { get { return _filePath; } }


        /// <summary>
        /// Gets the relative file path to the stock-file.
        /// </summary>
        public string RelativeFilePath
        {
            get
            {
                return string.Format("{0}{1}",
                    RelativeFilePrefix,
                    FileName);
            }
        }

        /// <summary>
        /// Gets the file-name including the extension without the path.
        /// </summary>
        public string FileName
        {
            get
            {
                return FilePath.Name;
            }
        }

        /// <summary>
        /// Gets the integer file size. If the file does not exist, returns zero.
        /// </summary>
        public int FileSize
        {
            get
            {
                if (_fileSize == -1)
                {
                    ZlpFileInfo fileInfo = FilePath;
                    if (fileInfo != null && fileInfo.Exists)
                    {
                        // The cast truncates for files of 2 GB or more.
                        _fileSize = (int)fileInfo.Length;
                    }
                    else
                    {
                        _fileSize = 0;
                    }
                }

                return _fileSize;
            }
        }

        /// <summary>
        /// Gets when the file changed the last time.
        /// </summary>
        public DateTime FileChangeDate
        {
            get
            {
                ZlpFileInfo fileInfo = FilePath;
                if (fileInfo == null || !fileInfo.Exists)
                {
                    // MinValue means a missing file or a null path.
                    return DateTime.MinValue;
                }

                return fileInfo.LastWriteTime;
            }
        }

        /// <summary>
        /// Gets the printable file size.
        /// </summary>
        public string PrintableFileSize
        {
            get
            {
                // Returns an empty string for a missing file, not the text for a size of 0.
                if (FilePath != null && FilePath.Exists)
                {
                    return StringHelper.FormatFileSize(FileSize);
                }

                return string.Empty;
            }
        }


        /// <summary>
        /// Creates an instance of the stock file class. Stock-files that provide from a
        /// predefined stock-file-library that exist in /static/_media/stock-files.
        /// </summary>
        /// <param name="filePath">The file-path the stock file is located at.</param>
        public LayoutStockFile(ZlpFileInfo filePath)
        {
            _filePath = filePath;
        }

        /// <summary>
        /// Reverses RelativeFilePath. Example: "../_media/stock-files/a.pdf" gives "a.pdf". The
        /// prefix check ignores case, and any other input returns null.
        /// </summary>
        public static string ParseFileNameFromRelativeFilePath(string relativeFilePath)
        {
            if (string.IsNullOrEmpty(relativeFilePath) ||
                !relativeFilePath.StartsWith(RelativeFilePrefix, StringComparison.InvariantCultureIgnoreCase))
            {
                return null;
            }

            // The remainder can still contain subfolders. Only the prefix is removed.
            string fileName = relativeFilePath.Substring(RelativeFilePrefix.Length);

            return fileName;
        }
    }

    #endregion
}
