/*
 * Declares a serializable exception type that adds nothing beyond the usual constructors, each
 * passing its arguments unchanged to Exception.
 */
namespace NorvoFen.RuntimeGui.Progress {
    #region namespaces

    using System;
    using System.Runtime.Serialization;

    #endregion

    [Serializable]
    public class BackgroundProcessingException : Exception {
        public BackgroundProcessingException() { }
        public BackgroundProcessingException(string message) : base(message) { }
        public BackgroundProcessingException(string message, Exception inner) : base(message, inner) { }
        /// <summary>
        /// Rebuilds the exception from serialized data, which types marked Serializable need in
        /// order to be deserialized.
        /// </summary>
        protected BackgroundProcessingException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
