using SyvaZa.Runtime.Protocols.Base;

namespace SyvaZa.Runtime.Main
{
    /// <summary>
    /// Returns the result of <see cref="IPublishingEpisode.ExecuteCommand(ExecuteCommandInformation)"/>.
    /// </summary>
    public class ExecuteCommandResult : BaseResult
    {
    }
}
