/*
 * Exception thrown by the progress GUI's default error handler to wrap a failure from the worker
 * that is not a cancellation.
 */
using System;
using System.Runtime.Serialization;

namespace NorvoFen.RuntimeGui.TaskProgressReplacement;

/// <summary>
/// Marked serializable and paired with the protected serialization constructor below, so instances
/// can pass through runtime serialization.
/// </summary>
[Serializable]
public class TaskBackgroundWorkerLongProgressProcessingException : Exception
{
    //
    // For guidelines regarding the creation of new exception types, see
    //    https://msdn.microsoft.com/de-de/library/ms229064.aspx
    // and
    //    https://msdn.microsoft.com/de-de/library/ms182797.aspx
    //

    #region Constructors

    public TaskBackgroundWorkerLongProgressProcessingException()
    {
    }

    public TaskBackgroundWorkerLongProgressProcessingException(string message) : base(message)
    {
    }

    /// <summary>
    /// Form used by the GUI, which keeps the worker's exception as InnerException.
    /// </summary>
    public TaskBackgroundWorkerLongProgressProcessingException(string message, Exception inner) : base(message, inner)
    {
    }

    protected TaskBackgroundWorkerLongProgressProcessingException(
        SerializationInfo info,
        StreamingContext context) : base(info, context)
    {
    }
    #endregion
}
