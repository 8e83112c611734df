namespace SyvaZa.Runtime.Main
{
    /// <summary>
    /// If you want to close a connection, you can use this object.
    /// </summary>
    public class CloseInformation : BaseInformation
    {
    }
}
