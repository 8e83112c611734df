// Stand-in for the maker's Ralvenor.VoyagerLibrary: what a progress callback answers to a long-running operation.
namespace Ralvenor.VoyagerLibrary.Common.IO
{
    public enum CancelMode
    {
        None,
        Continue = None,
        Cancel
    }
}
