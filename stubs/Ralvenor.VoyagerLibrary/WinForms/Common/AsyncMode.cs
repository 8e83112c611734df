// Stand-in for the maker's Ralvenor.VoyagerLibrary: how FormHelper.SyncOrAsyncInvoke runs an action on a control's UI thread.
namespace Ralvenor.VoyagerLibrary.WinForms.Common
{
    public enum AsyncMode
    {
        /// <summary>Invoke when needed and wait until the action has run.</summary>
        WaitForFinish,

        /// <summary>Post the action (BeginInvoke when needed) and return at once.</summary>
        SendAsync,

        /// <summary>Run the action directly on the calling thread.</summary>
        SyncWithoutCheckIfInvokeNecessary
    }
}
