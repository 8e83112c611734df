// Stand-in for the maker's Ralvenor.VoyagerLibrary: running code on the UI thread of a control, and sizing list view columns.
namespace Ralvenor.VoyagerLibrary.WinForms.Common
{
    using System;
    using System.Windows.Forms;

    public static class FormHelper
    {
        public static void SyncOrAsyncInvoke(this Control control, AsyncMode mode, Delegate action)
        {
            if (mode == AsyncMode.SyncWithoutCheckIfInvokeNecessary || control == null || !control.InvokeRequired)
            {
                action.DynamicInvoke();
            }
            else if (mode == AsyncMode.SendAsync)
            {
                control.BeginInvoke(action);
            }
            else
            {
                control.Invoke(action);
            }
        }

        /// <summary>Posts the action to the control's UI thread and returns at once, also on that thread.</summary>
        public static void AsyncInvoke(this Control control, Delegate action) => control.BeginInvoke(action);

        public static void SyncInvoke(Control control, Action action) => SyncOrAsyncInvoke(control, AsyncMode.WaitForFinish, action);

        public static void InvokeBlockingOnUiThread(Control control, Action action) => SyncOrAsyncInvoke(control, AsyncMode.WaitForFinish, action);

        public static void InvokeOnUiThread(Control control, InvokeMode mode, Action action) =>
            SyncOrAsyncInvoke(control, mode == InvokeMode.BeginInvoke ? AsyncMode.SendAsync : AsyncMode.WaitForFinish, action);

        /// <summary>Gives the columns the given shares (0..1) of the list view's client width.</summary>
        public static void ResizeListViewColumns(ListView listView, ListViewSizeOptions options, params double[] columnShares)
        {
            var width = listView.ClientSize.Width;
            if (options?.SubtractVerticalScrollBarWidth ?? true) width -= SystemInformation.VerticalScrollBarWidth;
            for (var i = 0; i < columnShares.Length && i < listView.Columns.Count; ++i)
            {
                listView.Columns[i].Width = Math.Max(0, (int)(width * columnShares[i]));
            }
        }
    }
}
