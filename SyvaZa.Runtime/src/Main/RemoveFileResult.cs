using SyvaZa.Runtime.Protocols.Base;

namespace SyvaZa.Runtime.Main
{
    /// <summary>
    /// Returns the result of <see cref="IPublishingEpisode.RemoveFile(RemoveFileInformation)"/>.
    /// </summary>
    public class RemoveFileResult : BaseResult
    {
    }
}
