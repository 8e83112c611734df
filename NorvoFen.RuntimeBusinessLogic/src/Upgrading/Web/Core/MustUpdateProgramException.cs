/*
 * Defines an exception type whose constructors only forward their arguments to the base Exception,
 * adding no state of its own.
 */
using System;

namespace NorvoFen.RuntimeBusinessLogic.Upgrading.Web.Core
{
    [Serializable]
    public class MustUpdateProgramException : Exception
    {
        public MustUpdateProgramException()
        {

        }
        public MustUpdateProgramException(string message)
            : base(message)
        {
        }
        public MustUpdateProgramException(string message, Exception inner)
            : base(message, inner)
        {
        }
        /// <summary>
        /// Works with the Serializable attribute so serialization can rebuild the exception,
        /// restoring its base Exception data.
        /// </summary>
        protected MustUpdateProgramException(
          System.Runtime.Serialization.SerializationInfo info,
          System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }

    }
}
