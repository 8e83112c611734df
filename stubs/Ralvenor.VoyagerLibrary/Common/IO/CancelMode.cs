// Stand-in for the maker's Ralvenor.VoyagerLibrary: what a progress callback answers to a long-running operation.
namespace Ralvenor.VoyagerLibrary.Common.IO
{
    public enum CancelMode
    {
        /// <summary>Go on.</summary>
        None,
        Continue = None,
        NoCancel = None,

        /// <summary>Stop the operation.</summary>
        Cancel,
        DoCancel = Cancel,
        All = Cancel
    }
}
