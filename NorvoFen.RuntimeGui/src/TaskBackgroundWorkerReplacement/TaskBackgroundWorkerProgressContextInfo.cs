/*
 * Context handed to DoWork, linking the running worker through Parent plus a percent and a state
 * value.
 */
namespace NorvoFen.RuntimeGui.TaskBackgroundWorkerReplacement;

public sealed class TaskBackgroundWorkerProgressContextInfo<TIn, TOut>
{
    public TaskBackgroundWorker<TIn, TOut>? Parent { get; set; }
    public int Percent { get; set; }
    public object UserState { get; set; }
}
