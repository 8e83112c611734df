// Stand-in for the maker's Ralvenor.VoyagerLibrary: supplies a value that a pair storage does not hold itself.
namespace Ralvenor.VoyagerLibrary.Tools.Storage
{
    public delegate object RetrieveValueDelegate(string name);
}
