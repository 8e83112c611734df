/*
 * Represents one stock image file and converts between that file and a relative path under a fixed
 * media prefix. The static parser reverses RelativeFilePath: for a file named sky.jpg,
 * RelativeFilePath is "../_media/stock-images/sky.jpg", and parsing that string gives back
 * "sky.jpg". Image loads the file through ImageHelper on each read.
 */
using System.Diagnostics;
using System.IO;
using System.Drawing;
using Ralvenor.EnterpriseLibrary.Tools;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts
{
    [DebuggerDisplay("FilePath = {FilePath}")]
    public class LayoutStockImage
    {
        #region Contracts

        /// <summary>
        /// The prefix is matched case-insensitively when parsing and is prepended as written when
        /// building RelativeFilePath.
        /// </summary>
        private static readonly string _relativeFilePrefix = "../_media/stock-images/";

        #endregion

        #region Members

        private readonly FileInfo _filePath;

        #endregion

        #region Construction

        public LayoutStockImage(FileInfo filePath)
        {
            _filePath = filePath;
        }

        #endregion

        #region Static

        public static string ParseFileNameFromRelativeFilePath(string relativeFilePath)
        {
            // Null, empty or differently prefixed input returns null rather than throwing, so
            // callers can test a path with a null check.
            if (string.IsNullOrEmpty(relativeFilePath) || relativeFilePath.StartsWith(_relativeFilePrefix, System.StringComparison.InvariantCultureIgnoreCase) == false)
            {
                return null;
            }
            return relativeFilePath.Substring(_relativeFilePrefix.Length);
        }

        #endregion

        #region Properties

        public FileInfo FilePath
        {
            get { return _filePath; }
        }

        public string RelativeFilePath
        {
            // The prefix plus the file's name only, so any directory part of FilePath is dropped.
            get { return string.Format("{0}{1}", _relativeFilePrefix, FileName); }
        }

        public string FileName
        {
            get { return FilePath.Name; }
        }

        public Image Image
        {
            get
            {
                // A null or missing file gives null. Otherwise the loader is called again on every
                // read of this property, with no caching.
                if (_filePath != null && _filePath.Exists)
                {
                    return ImageHelper.LoadImage(_filePath);
                }
                return null;
            }
        }

        #endregion
    }
}
