using System;
using System.Runtime.InteropServices.ComTypes;
using System.Runtime.Serialization;
using NorvoFen.LegacyRuntimeBusinessLogic.Properties;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Scripting.Engine {
    /// <summary>
    ///     Exception class for the interpreter.
    /// </summary>
    [Serializable]
    public class InterpreterException : Exception {
        /// <summary>
        ///     Initializes a new instance of the <see cref="InterpreterException" /> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="inner">The inner.</param>
        public InterpreterException(String message, Exception inner) : base(message, inner) {
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="InterpreterException" /> class.
        /// </summary>
        /// <param name="info">
        ///     The <see cref="T:System.Runtime.Serialization.SerializationInfo" /> that holds the serialized object
        ///     data about the exception being thrown.
        /// </param>
        /// <param name="context">
        ///     The <see cref="T:System.Runtime.Serialization.StreamingContext" /> that contains contextual information
        ///     about the source or destination.
        /// </param>
        protected InterpreterException(SerializationInfo info, StreamingContext context)
            : base(info, context) {
        }

        /// <summary>
        ///     Sets the complete source text.
        /// </summary>
        /// <value>The complete source text.</value>
        public string CompleteSourceText { private get; set; }

        /// <summary>
        ///     Gets or sets the excep info.
        /// </summary>
        /// <value>The excep info.</value>
        public EXCEPINFO ExcepInfo { get; set; }

        /// <summary>
        ///     Sets the input line number.
        /// </summary>
        /// <value>The input line number.</value>
        public int LineNumber { private get; set; }

        /// <summary>
        ///     Sets the input column number.
        /// </summary>
        /// <value>The input column number.</value>
        public int ColumnNumber { private get; set; }

        /// <summary>
        ///     Gets or sets the source line.
        /// </summary>
        /// <value>The source line.</value>
        public string SourceLine { get; set; }

        /// <summary>
        ///     Gets or sets the source context.
        /// </summary>
        /// <value>The source context.</value>
        public int SourceContext { get; set; }

        /// <summary>
        ///     Gets or sets the description.
        /// </summary>
        /// <value>The description.</value>
        public string Description { get; set; }

        /// <summary>
        ///     Gets a message that describes the current exception.
        /// </summary>
        /// <returns>The error message that explains the reason for the exception, or an empty string("").</returns>
        public override string Message {
            // LineNumber, ColumnNumber and CompleteSourceText have private getters, so this
            // message is the only place they surface. A null Description or source text is
            // formatted as empty.
            get {
                string formatted = string.Format(Resources.Str_BaseInterpreterException_ScriptError,
                    Description,
                    LineNumber + 1,
                    ColumnNumber + 1,
                    CompleteSourceText);

                return formatted;
            }
        }
    }
}
