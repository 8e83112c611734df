/*
 * Progress report delivered to ProgressChanged: a percent and an untyped state object.
 */
namespace NorvoFen.RuntimeGui.TaskBackgroundWorkerReplacement;

public sealed class TaskBackgroundWorkerProgressInfo
{
    public int Percent { get; set; }
    public object UserState { get; set; }
}
