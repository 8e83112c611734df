using System;
using System.Runtime.Serialization;

namespace NorvoFen.Printing.ClientLibrary
{
    /// <summary>
    /// Occurs when in external printing process has an error.
    /// </summary>
    [Serializable]
    public class PrintingException : Exception
    {
        /// <summary>
        /// Gets the exit code of the printing process.
        /// </summary>
        public int ExitCode { get; }

        /// <summary>
        /// Gets the error text of the printing process.
        /// </summary>
        public string Error { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="PrintingException"/> class.
        /// </summary>
        /// <param name="exitCode">The exit code.</param>
        /// <param name="error">The error.</param>
        public PrintingException(int exitCode, string error)
        {
            // Message is built from these two fields only.
            ExitCode = exitCode;
            // The base message stays at its default; Message below overrides it.
            Error = error;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PrintingException"/> class.
        /// </summary>
        public PrintingException(string message) : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PrintingException"/> class.
        /// </summary>
        public PrintingException(string message, Exception inner) : base(message, inner)
        {
        }

        /// <summary>
        /// Gets a message that describes the current exception.
        /// </summary>
        /// <returns>
        /// The exit code and the error text.
        /// </returns>
        /// <value>The message.</value>
        public override string Message
        {
            // Built from ExitCode and Error in every case, so the message passed to the other
            // constructors never shows here; with those constructors it reads "0: ." instead.
            get { return $"{ExitCode}: {Error}."; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:System.Exception" /> class with serialized data.
        /// </summary>
        /// <param name="info">The <see cref="T:System.Runtime.Serialization.SerializationInfo" /> that holds the serialized object data about the
        /// exception being thrown.</param>
        /// <param name="context">The <see cref="T:System.Runtime.Serialization.StreamingContext" /> that contains contextual information about the
        /// source or destination.</param>
        /// <exception cref="T:System.ArgumentNullException">The <paramref name="info" /> parameter is null.</exception>
        /// <exception cref="T:System.Runtime.Serialization.SerializationException">The class name is null or
        /// <see cref="P:System.Exception.HResult" /> is zero (0).</exception>
        protected PrintingException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
