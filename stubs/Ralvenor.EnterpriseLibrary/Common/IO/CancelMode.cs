// Stand-in for the maker's Ralvenor.EnterpriseLibrary (CancelMode): what a progress callback answers.
namespace Ralvenor.EnterpriseLibrary.Common.IO
{
    public enum CancelMode
    {
        Continue,
        Cancel,

        /// <summary>
        /// The same answer as <see cref="Cancel"/>, under the name that some callers test.
        /// </summary>
        Canceled = Cancel
    }
}
