/*
 * Runs a TbwIn/TbwOut job with the progress GUI in one call. Forcing StartImmediately makes Create
 * perform the whole run, and await using disposes the window before Run returns.
 */
using System;
using System.Threading.Tasks;

namespace NorvoFen.RuntimeGui.TaskProgressReplacement;

public static class TaskBackgroundWorkerLongProgressGuiEasyRunner
{
    public static async Task Run(TaskBackgroundWorkerLongProgressGuiEasyRunnerParameters information)
    {
        information.StartImmediately = true;
        await using var taskBackgroundWorkerWithGui = await TaskBackgroundWorkerLongProgressGui<TbwIn, TbwOut>.Create(information);
    }
}

public sealed class TaskBackgroundWorkerLongProgressGuiEasyRunnerParameters : TaskBackgroundWorkerLongProgressGuiParameters<TbwIn, TbwOut>
{
}
