using System;

namespace SyvaZa.Runtime.Protocols.ExternalProtocol
{
    /// <summary>
    /// Program start configuration
    /// </summary>
    public class ExternalProcessStartConfiguration : ICloneable
    {
        /// <summary>
        /// Initial window state
        /// </summary>
        public WindowState InitialWindowState { get; set; }

        /// <summary>
        /// Program file path
        /// </summary>
        public string ProgramFilePath { get; set; }

        /// <summary>
        /// Program arguments
        /// </summary>
        public string ProgramArguments { get; set; }

        /// <summary>
        /// Program start folder
        /// </summary>
        public string ProgramStartFolder { get; set; }

        /// <summary>
        /// Start file success result range
        /// </summary>
        public IntegerRange SuccessResult
        {
            // The range has no setter. It can only be changed through its Start and End properties
            // or CopyFrom, so every configuration owns its own range instance.
            get { return _successResult; }
        }
        private readonly IntegerRange _successResult = new IntegerRange();
        
        #region Implementation of ICloneable
        /// <summary>
        /// Clone process data
        /// </summary>
        /// <returns>New process data instance</returns>
        public object Clone()
        {
            // Clone makes a new instance, so filling in placeholders on the copy never changes the
            // configured template.
            return new ExternalProcessStartConfiguration().CopyFrom(this);
        }

        /// <summary>
        /// Copy from other instance
        /// </summary>
        /// <param name="source">Source</param>
        /// <returns>This instance</returns>
        public ExternalProcessStartConfiguration CopyFrom(ExternalProcessStartConfiguration source)
        {
            InitialWindowState = source.InitialWindowState;
            ProgramFilePath = source.ProgramFilePath;
            ProgramArguments = source.ProgramArguments;
            ProgramStartFolder = source.ProgramStartFolder;
            // Copying values into the existing range, instead of sharing the source's range, keeps
            // clone and source independent.
            _successResult.CopyFrom(source._successResult);
            return this;
        }
        #endregion
    }
}
