using SyvaZa.Runtime.Protocols.Base;

namespace SyvaZa.Runtime.Main
{
    /// <summary>
    /// Returns whether the remote file exists.
    /// </summary>
    public class FileExistsResult : BaseResult
    {
        public bool Exists { get; set; }
    }
}
