/*
 * Outcome of one run: the worker's value, whether it was cancelled, and any captured exception.
 */
using System;

namespace NorvoFen.RuntimeGui.TaskBackgroundWorkerReplacement;

public sealed class TaskBackgroundWorkerRunResult<TOut>
{
    public TOut Result { get; set; }
    public bool IsCanceled { get; set; }
    public Exception Error { get; set; }
}
