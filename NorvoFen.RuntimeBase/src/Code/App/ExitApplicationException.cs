/*
 * Exception type whose two constructors forward an optional message unchanged to the base
 * Exception.
 */
using System;

namespace NorvoFen.RuntimeBase.Code.App
{
    public class ExitApplicationException : Exception
    {
        public ExitApplicationException(string message)
            : base(message)
        {
        }

        public ExitApplicationException()
            : base()
        {
        }
    }
}
