// Stand-in for the maker's Ralvenor.VoyagerLibrary: a progress callback that a long-running operation asks whether to go on.
namespace Ralvenor.VoyagerLibrary.Common.IO
{
    public delegate CancelMode Cancelable(object userState);
}
