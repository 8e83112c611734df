/*
 * An exception that can carry a parameterless callback. Only the ActionDelegate constructor sets
 * it, and PerformAction runs it or does nothing when none was given.
 */
using System;

namespace NorvoFen.RuntimeBase.Sys;

[Serializable]
public class SilentException : Exception
{
    private readonly ActionDelegate _action;

    public SilentException()
    {
    }

    public SilentException(string message)
        : base(message)
    {
    }

    public SilentException(string message, Exception innerException)
        : base(message, innerException)
    {
    }

    public SilentException(ActionDelegate action)
    {
        _action = action;
    }

    public void PerformAction()
    {
        _action?.Invoke();
    }

    public delegate void ActionDelegate();
}
