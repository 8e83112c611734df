/*
 * Wraps an exception and returns, on each read, the innermost LessException nested in it.
 */
using System;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.FileOperations.TemplateFileProcessing
{
    public sealed class LessErrorMessageInfo
    {
        public Exception Exception { get; set; }

        public LessException LessException => this.Exception.GetLessException();
    }
}
