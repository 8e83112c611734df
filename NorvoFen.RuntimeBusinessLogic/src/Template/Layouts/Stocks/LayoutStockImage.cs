using ZetaLongPaths;
using System.Diagnostics;


namespace NorvoFen.RuntimeBusinessLogic.Template.Layouts.Stocks
{
    #region LayoutStockImage

    /// <summary>
    /// Represents a stock-image. A stock-image is a file that is located in the web project's
    /// static/_media folders.
    /// </summary>
    [DebuggerDisplay("{FilePath.FullName}")]
    public class LayoutStockImage
    {
        /// <summary>
        /// Gets the file-path the stock-file is located at.
        /// </summary>
        public ZlpFileInfo FilePath { get; private set; }


        /// <summary>
        /// Gets the relative file-path of the stock-file.
        /// </summary>
        public string RelativeFilePath
        {
            get
            {
                // Unlike LayoutStockFile, this class has no parse helper for this prefix.
                return string.Format("{0}{1}",
                    "../_media/stock-images/",
                    FileName);
            }
        }

        /// <summary>
        /// Gets the file-name of the stock-file (including the extension) without the path.
        /// </summary>
        public string FileName
        {
            get
            {
                // Throws if the instance was built with a null path.
                return FilePath.Name;
            }
        }


        /// <summary>
        /// Creates an instance of the stock-image class.
        /// </summary>
        /// <param name="filePath">The file-path the stock-file is located
        /// at.</param>
        public LayoutStockImage(ZlpFileInfo filePath)
        {
            FilePath = filePath;
        }
    }

    #endregion
}
