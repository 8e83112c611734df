using SyvaZa.Runtime.Protocols.Base;

namespace SyvaZa.Runtime.Main
{
    /// <summary>
    /// Returns the result of downloading folders.
    /// </summary>
    public class DownloadFolderResult : BaseResult
    {
    }
}
