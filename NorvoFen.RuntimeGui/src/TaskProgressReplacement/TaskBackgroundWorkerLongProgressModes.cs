// The modes of the task-based progress dialog.
namespace NorvoFen.RuntimeGui.TaskProgressReplacement;

public enum TaskBackgroundWorkerLongProgressCancellationMode
{
    Cancelable,
    NotCancelable
}

public enum TaskBackgroundWorkerLongProgressCenterMode
{
    Auto,
    Parent,
    Screen,
    Delegate
}

public enum TaskBackgroundWorkerLongProgressTopMode
{
    Auto,
    TopMost,
    Normal
}

public enum TaskBackgroundWorkerLongProgressAllowHtml
{
    Auto,
    Allow,
    Forbid
}
