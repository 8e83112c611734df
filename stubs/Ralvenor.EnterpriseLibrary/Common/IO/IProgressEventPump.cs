// Stand-in for the maker's Ralvenor.EnterpriseLibrary (IProgressEventPump): marks objects that receive the progress events of long operations.
namespace Ralvenor.EnterpriseLibrary.Common.IO
{
    /// <summary>
    /// The implementers define OnProgress themselves; nothing calls it through this interface.
    /// </summary>
    public interface IProgressEventPump
    {
    }
}
