using SyvaZa.Runtime.Protocols.Base;

namespace SyvaZa.Runtime.Main
{
    /// <summary>
    /// Returns the result of <see cref="IPublishingEpisode.RemoveFolder(RemoveFolderInformation)"/>.
    /// </summary>
    public class RemoveFolderResult : BaseResult
    {
    }
}
