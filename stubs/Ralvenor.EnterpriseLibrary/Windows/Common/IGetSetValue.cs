// Stand-in for the maker's Ralvenor.EnterpriseLibrary (IGetSetValue): marks controls whose value is read and written as one object.
namespace Ralvenor.EnterpriseLibrary.Windows.Common
{
    /// <summary>
    /// The implementers define ControlValue themselves; nothing reads it through this interface.
    /// </summary>
    public interface IGetSetValue
    {
    }
}
