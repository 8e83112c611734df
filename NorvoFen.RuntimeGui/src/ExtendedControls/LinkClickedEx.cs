// The log view's link click event: the clicked link split into its URL and the process name it was logged with, and the mouse position.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace NorvoFen.RuntimeGui.ExtendedControls
{
    public delegate void LinkClickedExHandler(object sender, LinkClickedExEventArgs e);

    public class LinkClickedExEventArgs : EventArgs
    {
        public LinkClickedExEventArgs(LinkClickedEventArgs originalArgs, string url, string invokeOnProcessName, Point mouseLocation)
        {
            OriginalArgs = originalArgs;
            Url = url;
            InvokeOnProcessName = invokeOnProcessName;
            MouseLocation = mouseLocation;
        }

        public LinkClickedEventArgs OriginalArgs { get; }
        public string Url { get; }
        public string InvokeOnProcessName { get; }
        public Point MouseLocation { get; }
    }
}
