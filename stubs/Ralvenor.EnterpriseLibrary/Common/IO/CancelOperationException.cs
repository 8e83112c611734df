// Stand-in for the maker's Ralvenor.EnterpriseLibrary (CancelOperationException): thrown when a progress callback cancels.
using System;

namespace Ralvenor.EnterpriseLibrary.Common.IO
{
    public class CancelOperationException : Exception
    {
        public CancelOperationException()
            : base("The operation was cancelled.")
        {
        }
    }
}
