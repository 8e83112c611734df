/*
 * Exception that LockGuard.CheckCanEdit throws when editing is refused, carrying the message with
 * the lock holder filled in.
 */
using System;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Locking;

[Serializable]
public class LockException : Exception
{
    public LockException()
    {
    }


    public LockException(string message)
        : base(message)
    {
    }


    public LockException(string message, Exception innerException)
        : base(message, innerException)
    {
    }
}
