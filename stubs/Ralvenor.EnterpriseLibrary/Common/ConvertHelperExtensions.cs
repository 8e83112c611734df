// Stand-in for the maker's Ralvenor.EnterpriseLibrary (conversion extension methods).
using System;

namespace Ralvenor.EnterpriseLibrary.Common
{
    /// <summary>
    /// Extension forms of <see cref="ConvertHelper"/>.
    /// </summary>
    public static class ConvertHelperExtensions
    {
        public static DateTime ToDateTime(this object o)
        {
            return ConvertHelper.ToDateTime(o);
        }
    }
}
