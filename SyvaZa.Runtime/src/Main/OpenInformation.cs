namespace SyvaZa.Runtime.Main
{
    /// <summary>
    /// If you want to open a connection, you can use this object.
    /// </summary>
    public class OpenInformation : BaseInformation
    {
    }
}
