// Stand-in for the DevExpress.Utils designer attributes and licence provider that control classes carry (no effect at run time).
using System;
using System.ComponentModel;

namespace DevExpress.Utils
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DXToolboxItemAttribute : Attribute
    {
        public DXToolboxItemAttribute(bool defaultType) { DefaultType = defaultType; }
        public bool DefaultType { get; }
    }
}

namespace DevExpress.Utils.About
{
    /// <summary>Named by control attributes only; the stand-in controls never ask it for a licence.</summary>
    public class DXWinLicenseProvider : LicenseProvider
    {
        public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) => null;
    }
}
