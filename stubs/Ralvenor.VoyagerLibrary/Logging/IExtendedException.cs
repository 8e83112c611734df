// Stand-in for the maker's Ralvenor.VoyagerLibrary: an exception that has a message meant for the user besides its technical one.
namespace Ralvenor.VoyagerLibrary.Logging
{
    public interface IExtendedException
    {
        string AlternativeMessage { get; }
    }
}
