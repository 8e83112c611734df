// Stand-in for the maker's Ralvenor.VoyagerLibrary: the [Description] text of enum values.
namespace Ralvenor.VoyagerLibrary.Common
{
    using System;
    using Ralvenor.VoyagerLibrary.Tools.Text;

    public static class EnumExtensions
    {
        public static string GetEnumDescription(this Enum value) => StringHelper.GetEnumDescription(value);

        public static string GetEnumDescription(this Enum value, bool nameIfNoDescription) => StringHelper.GetEnumDescription(value, nameIfNoDescription);
    }
}
