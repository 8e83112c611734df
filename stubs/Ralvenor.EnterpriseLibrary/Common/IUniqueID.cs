// Stand-in for the maker's Ralvenor.EnterpriseLibrary (IUniqueID): objects with a unique identifier.
using System;

namespace Ralvenor.EnterpriseLibrary.Common
{
    public interface IUniqueID
    {
        Guid UniqueID { get; }
    }
}
