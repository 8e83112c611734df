/*
 * Exception type with the three standard constructors and no extra state, so only its type sets it
 * apart.
 */
using System;

namespace NorvoFen.RuntimeBase.App;

public sealed class TbbWantPauseException : Exception
{
    public TbbWantPauseException()
        : base()
    {
    }

    public TbbWantPauseException(string message)
        : base(message)
    {
    }

    public TbbWantPauseException(string message, Exception inner)
        : base(message, inner)
    {
    }
}
