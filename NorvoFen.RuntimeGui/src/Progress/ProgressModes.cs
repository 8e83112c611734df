// The modes and callbacks of the BackgroundWorker progress dialog; 027's MainController sets the second names of each mode.
using System.Threading;
using System.Windows.Forms;

namespace NorvoFen.RuntimeGui.Progress
{
    public enum ProgressCancellationMode
    {
        Cancelable,
        NotCancelable,
        WithCancelButton = Cancelable
    }

    public enum CenterMode
    {
        Auto,
        Parent,
        Screen,
        Delegate,
        CenterOwnerForm = Parent,
        CenterScreen = Screen
    }

    public enum TopMode
    {
        Auto,
        TopMost,
        Normal,
        Top = TopMost,
        NoTop = Normal
    }

    /// <summary>Called when the cancel button is clicked; the dialog waits for the returned event, if any.</summary>
    public delegate ManualResetEventSlim CancelButtonClickedHandler();

    public delegate void NeedCenterWindowDelegate(Form form);
}
