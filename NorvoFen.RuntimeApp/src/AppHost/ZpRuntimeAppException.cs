/*
 * Exception type for the runtime app, whose constructors pass message and inner exception straight
 * to Exception.
 */
using System;


namespace NorvoFen.RuntimeApp.AppHost;
[Serializable]
public class ZpRuntimeAppException : Exception
{
    public ZpRuntimeAppException()
    {
    }

    public ZpRuntimeAppException(string message)
        : base(message)
    {
    }

    public ZpRuntimeAppException(string message, Exception inner)
        : base(message, inner)
    {
    }
}
