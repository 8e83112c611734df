/*
 * Event data that carries a page's output file name to handlers. FileName keeps the original name.
 * Result starts as the proposed name, and handlers may replace it. OutputInformation holds the
 * value returned by Clone, not the caller's instance.
 */
using System;

using NorvoFen.RuntimeBase.AppHost;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Pages
{
    /// <summary>
    /// Holds information about the output file name of a decorated page
    /// </summary>
    public class NeedDecoratePageOutputFileNameEventArgs : EventArgs
    {
        readonly string _fileName;
        readonly OutputInformation _outputInformation;

        #region Constructor
        public NeedDecoratePageOutputFileNameEventArgs(string fileName, string proposedResult, OutputInformation outputInformation)
        {
            _fileName = fileName;
            Result = proposedResult;
            // A null outputInformation throws here, because Clone is called on it.
            _outputInformation = outputInformation.Clone();
        }
        #endregion
        #region FileName
        public string FileName
        {
            get { return _fileName; }
        }
        #endregion
        #region Result
        /// <summary>
        /// Result is writable so handlers can overwrite the proposed name.
        /// </summary>
        public string Result { get; set; }
        #endregion
        #region OutputInformation
        public OutputInformation OutputInformation
        {
            get { return _outputInformation; }
        }
        #endregion
    }
}
