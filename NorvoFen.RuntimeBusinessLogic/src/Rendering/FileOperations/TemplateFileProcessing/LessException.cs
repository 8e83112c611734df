/*
 * Exception that carries a list of dotless errors and warnings plus the path of the LESS file that
 * failed; every constructor starts the list empty, so it is never null.
 */
using System;
using System.Collections.Generic;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.FileOperations.TemplateFileProcessing
{
    [Serializable]
    public class LessException : Exception
    {
        public LessException() => this.ErrorsOrWarnings = new List<LessException.ErrorOrWarningInfo>();

        public LessException(string message)
            : base(message)
        {
            this.ErrorsOrWarnings = new List<LessException.ErrorOrWarningInfo>();
        }

        public LessException(string message, Exception inner)
            : base(message, inner)
        {
            this.ErrorsOrWarnings = new List<LessException.ErrorOrWarningInfo>();
        }

        /// <summary>
        /// The setter is private, so entries are added to the existing list, as
        /// LessExceptionExtensions does.
        /// </summary>
        public List<LessException.ErrorOrWarningInfo> ErrorsOrWarnings { get; private set; }

        public string SourceFilePath { get; set; }

        public class ErrorOrWarningInfo
        {
            public string Message { get; set; }

            public bool IsError { get; set; }
        }
    }
}
