// Stand-in for the maker's Ralvenor.EnterpriseLibrary (IGetSetValue): controls whose value is read and written as one object.
namespace Ralvenor.EnterpriseLibrary.Windows.Common
{
    public interface IGetSetValue
    {
        object ControlValue { get; set; }
    }
}
