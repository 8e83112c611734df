/*
 * Exception type with no fields of its own; each constructor just passes its message and inner
 * exception through to Exception.
 */
namespace NorvoFen.LegacyRuntimeBusinessLogic.Upgrading.Web.Core
{
    using System;
    using System.Runtime.Serialization;

    [Serializable]
    public class MustUpdateProgramException : Exception
    {
        public MustUpdateProgramException()
        {
        }

        public MustUpdateProgramException(string message) : base(message)
        {
        }

        public MustUpdateProgramException(string message, Exception inner) : base(message, inner)
        {
        }

        /// <summary>
        /// Rebuilds the exception from serialized data through the base constructor, which restores
        /// all its state because this class adds no fields.
        /// </summary>
        protected MustUpdateProgramException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
