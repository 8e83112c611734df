namespace NorvoFen.RuntimeGui.Code.UserToolsMenu
{
    /// <summary>
    /// Handler signature raised when a user-defined tools menu entry is clicked; e carries the
    /// clicked entry's details.
    /// </summary>
    public delegate void UserToolsStripMenuClickedEventHandler(object sender, UserToolsStripMenuClickedEventArgs e);

    /// <summary>
    /// The event data of a clicked user tools menu entry (nothing reads a member of it yet).
    /// </summary>
    public class UserToolsStripMenuClickedEventArgs : System.EventArgs
    {
    }
}
