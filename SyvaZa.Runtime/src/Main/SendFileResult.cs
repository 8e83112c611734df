using SyvaZa.Runtime.Protocols.Base;

namespace SyvaZa.Runtime.Main
{
    /// <summary>
    /// Returns the result of <see cref="IPublishingEpisode.SendFile(SyvaZa.Runtime.Main.SingleSendFileInformation)"/>.
    /// </summary>
    public class SendFileResult : BaseResult
    {
    }
}
