using System.Management;
using Newtonsoft.Json;
using NorvoFen.Printing.MainConsole.Shared;
using NorvoFen.Printing.ClientLibrary;

namespace NorvoFen.Printing.ClientLibrary
{
    /// <summary>
    /// Represents all information necessary to create an image.
    /// </summary>
    public sealed class ImagePrintingInformation
    {
        /// <summary>
        /// Creates a new instance which has the SleepSeconds value predefined as 3 seconds
        /// and the ExternalProcessMaxWaitMilliseconds value predefined as 5000 milliseconds.
        /// </summary>
        public ImagePrintingInformation()
        {
             // The manager uses SleepSeconds to stretch its wait; with 3 s and 5000 ms the limit
             // is max(5000, 3000) + 5000 = 10000 ms.
             SleepSeconds = 3;
             // Zero or less here makes the manager wait without any limit.
             ExternalProcessMaxWaitMilliseconds = 5000;
        }

        /// <summary>
        ///     Gets or sets the printing mode. Default is HiqPdf.
        /// </summary>
        /// <value>
        ///     The printing mode.
        /// </value>
        public ImagePrintingMode PrintingMode { get; set; }


        /// <summary>
        /// Gets or sets the full path of the folder of the executable 'zpprint.exe'.
        /// </summary>
        public string ExecutableFolderPath { get; set; }

        /// <summary>
        /// Gets or sets the URL to be printed.
        /// </summary>
        public string Url { get; set; }

        /// <summary>
        ///     Gets or sets the optional media type for the printing engine.
        ///     Default is empty.
        /// </summary>
        /// <value>
        ///     The media CSS type.
        /// </value>
        public string MediaType { get; set; }

        /// <summary>
        /// Gets or sets the desired pixel-width of the browser viewport. 0 means auto-detection.
        /// Default is 0.
        /// </summary>
        public int BrowserWidthPixel { get; set; }

        /// <summary>
        /// Gets or sets the desired pixel-height of the browser viewport. 0 means auto-detection.
        /// Default is 0.
        /// </summary>
        public int BrowserHeightPixel { get; set; }

        /// <summary>
        /// Gets or sets the seconds to wait until the engine thinks a page is ready.
        /// Default is 3 seconds.
        /// </summary>
        public int SleepSeconds { get; set; }

        /// <summary>
        /// Gets or sets the maximum milliseconds to wait until a printing process is killed.
        /// If zero, then this value is ignored.
        /// </summary>
        public int ExternalProcessMaxWaitMilliseconds { get; set; }

        /// <summary>
        /// Gets or sets the log folder location.
        /// </summary>
        public string LogFolderLocation { get; set; }

        /// <summary>
        /// Gets or sets the full file path of the alternative browser subprocess.
        /// (typically 'HeadlessBrowserSubprocess.exe')
        /// </summary>
        public string AlternativeBrowserSubprocessPath { get; set; }

        /// <summary>
        /// This is a special thing for multithreaded printing operations. Normally when taking an image,
        /// this library checks if a file of the given 'image' argument is there and throws an error if yes.
        /// When this flag is on, such a check is not done.
        ///
        /// Pro:
        /// You can run multiple printing processes at the same time because no exception is thrown.
        ///
        /// Contra:
        /// You have to know what you are doing concerning how to initialize the buffer file because no check is done.
        ///
        /// You can avoid the need to initialize the buffer file when you also set the 'AlternativeBrowserSubprocessPath'
        /// property.
        /// </summary>
        public bool CefHeadlessIgnoreExistingScreenshot { get; set; }

        /// <summary>
        /// Gets or sets the additional binary folder paths.
        /// </summary>
        /// <value>The additional binary folder paths.</value>
        public string[] AdditionalBinaryFolderPaths { get; set; }

        /// <summary>
        /// Set this to to true to keep the temporary parameters and log files.
        /// Default is false.
        /// </summary>
        public bool KeepTemporarySerializedFiles { get; set; }
    }
}
