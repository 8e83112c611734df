/*
 * Serializable general exception for runtime business logic, with the three usual constructors
 * that pass message and inner exception to Exception.
 */
using System;

namespace NorvoFen.RuntimeBusinessLogic.Common
{
    [Serializable]
    public class ZpRuntimeBusinessLogicException : Exception
    {
        public ZpRuntimeBusinessLogicException()
        {
        }

        public ZpRuntimeBusinessLogicException(string message)
            : base(message)
        {
        }

        public ZpRuntimeBusinessLogicException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
