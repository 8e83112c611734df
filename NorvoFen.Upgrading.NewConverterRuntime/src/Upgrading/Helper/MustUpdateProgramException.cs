/*
 * Exception with the three usual constructors: no arguments, a message, or a message with an inner
 * exception.
 */
using System;

namespace NorvoFen.Upgrading.NewConverterRuntime.Upgrading.Helper
{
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
    }
}
