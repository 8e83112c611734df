/*
 * Fixes the progress GUI to TbwIn and TbwOut, each of whose single members carries an untyped
 * state object.
 */
namespace NorvoFen.RuntimeGui.TaskProgressReplacement;

public sealed class TaskBackgroundWorkerLongProgressGuiSimple : TaskBackgroundWorkerLongProgressGui<TbwIn, TbwOut>
{
}

public sealed class TbwIn
{
    public object UserState { get; set; }
}

public sealed class TbwOut
{
    public object UserState { get; set; }
}
