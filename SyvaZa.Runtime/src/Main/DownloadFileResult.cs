using SyvaZa.Runtime.Protocols.Base;

namespace SyvaZa.Runtime.Main
{
    /// <summary>
    /// Returns the result of downloading files.
    /// </summary>
    public class DownloadFileResult : BaseResult
    {
    }
}
