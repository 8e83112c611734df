/*
 * Forwards progress text, visibility and cancel-button changes to an optional progress form, doing
 * nothing when none is attached. On success it queues on the form's UI thread a completion notice,
 * a Cancel dialog result, a cancel notification and a close, then runs the base success handling.
 */
using System.Threading.Tasks;
using System.Windows.Forms;
using NorvoFen.RuntimeGui.TaskBackgroundWorkerReplacement;
using Ralvenor.VoyagerLibrary.WinForms.Common;

namespace NorvoFen.RuntimeGui.TaskProgressReplacement;

public sealed class TaskBackgroundWorkerLongProgress<TIn, TOut> : TaskBackgroundWorker<TIn, TOut>
{
    public TaskBackgroundWorkerLongProgressForm<TIn, TOut>? OwningForm { get; internal set; }

    public void SetProgressText(string text)
    {
        OwningForm?.SetProgressText(text);
    }

    public void ForceShowOwningForm()
    {
        OwningForm?.ForceShow();
    }

    public void ForceHideOwningForm()
    {
        OwningForm?.ForceHide();
    }

    public void EnableCancelButton()
    {
        OwningForm?.EnableCancelButton();
    }

    public void DisableCancelButton()
    {
        OwningForm?.DisableCancelButton();
    }

    protected override async Task OnSuccess(
        TaskBackgroundWorkerRunResult<TOut> result)
    {
        // Read once so the check and the queued lambda use the same form even if OwningForm is
        // reassigned.
        var form = OwningForm;
        if (form is not null && ! form.IsDisposed)
        {
            FormHelper.InvokeOnUiThread(
                form,
                InvokeMode.BeginInvoke,
                () =>
                {
                    form.NotifyWorkerCompleted();

                    form.DialogResult = DialogResult.Cancel;
                    form.NotifyCancelClicked();
                    form.Close();
                });
        }

        await base.OnSuccess(result);
    }
}
