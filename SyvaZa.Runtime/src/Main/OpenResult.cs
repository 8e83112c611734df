using SyvaZa.Runtime.Protocols.Base;

namespace SyvaZa.Runtime.Main
{
    /// <summary>
    /// Returns the result of <see cref="IPublishingEpisode.Open"/>.
    /// </summary>
    public class OpenResult : BaseResult
    {
    }
}
