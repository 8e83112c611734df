using SyvaZa.Runtime.Protocols.Base;

namespace SyvaZa.Runtime.Main
{
    /// <summary>
    /// Returns the result of closing a connection.
    /// </summary>
    public class CloseResult : BaseResult
    {
    }
}
