namespace NorvoFen.RuntimeBusinessLogic.Webbing.Assets
{
    #region Using Directives

    using System;

    using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;

    #endregion

    /// <summary>
    /// Dieses Ereignis liegt vor, wenn eine Ausgabedatei eines Assets rein nach dem generellen Schema
    /// ausgewählt werden soll. Dabei kann das Schema von Plug-Ins erweitert werden.
    /// </summary>
    public class NeedDecorateAssetOutputFileNameEventArgs : System.EventArgs
    {
        #region Fields

        private readonly String _fileName;
        private readonly OutputInformation _outputInformation;

        #endregion

        #region Constructor

        public NeedDecorateAssetOutputFileNameEventArgs(String fileName, String proposedResult, OutputInformation outputInformation)
        {
            _fileName = fileName;
            // Handlers may replace Result. It starts as the proposed name, so if no handler sets
            // it, the proposal is what the caller gets back.
            Result = proposedResult;
            // The output information is cloned, so handlers that change it cannot affect the
            // caller's copy, and later changes by the caller do not show up here.
            _outputInformation = outputInformation.Clone();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the file name to be decorated.
        /// </summary>
        public String FileName
        {
            get { return _fileName; }
        }

        /// <summary>
        /// Gets/sets the result of this operation.
        /// </summary>
        public String Result { get; set; }

        /// <summary>
        /// Gets the output information under which we're going to save.
        /// </summary>
        public OutputInformation OutputInformation
        {
            get { return _outputInformation; }
        }

        #endregion
    }
}
