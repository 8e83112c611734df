// Stand-in for the maker's Ralvenor.EnterpriseLibrary (ICloneableExtended): marks classes that clone themselves with context arguments.
namespace Ralvenor.EnterpriseLibrary.Common
{
    /// <summary>
    /// The implementers each define their own Clone overloads; nothing calls them through this
    /// interface.
    /// </summary>
    public interface ICloneableExtended
    {
    }
}
