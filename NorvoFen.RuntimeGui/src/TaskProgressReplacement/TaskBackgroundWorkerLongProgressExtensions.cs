/*
 * Picks an owner window: null for null, the top-level control or the control itself without a
 * form, else the root of the form's Owner chain or the form.
 */
using System.Windows.Forms;

namespace NorvoFen.RuntimeGui.TaskProgressReplacement;

public static class TaskBackgroundWorkerLongProgressExtensions
{
    public static Control? GetEffectiveWin32Window(
        this Control? window)
    {
        if (window is null)
        {
            return null;
        }

        var form = window.FindForm();

        if (form is null)
        {
            return window.TopLevelControl ?? window;
        }

        if (form.Owner is { } topLevelControl)
        {
            // If A owns B and B owns the form, this returns A.
            while (topLevelControl.Owner is not null)
            {
                topLevelControl = topLevelControl.Owner;
            }

            return topLevelControl;
        }

        return form;
    }
}
