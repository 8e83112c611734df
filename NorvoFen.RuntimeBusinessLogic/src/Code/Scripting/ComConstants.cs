/*
 * Holds a COM constant that is a single bit, so it can be tested with a bitwise AND against option
 * masks such as those of IObjectSafety.
 */
using System.Xml;
using System.Runtime.Serialization.Formatters.Binary;
using NorvoFen.RuntimeBusinessLogic.Properties;
using NorvoFen.RuntimeBase.Code.Scripting;
using XmlDocument = NorvoFen.RuntimeBase.Code.Xml.XmlDocument;

namespace NorvoFen.RuntimeBusinessLogic.Code.Scripting
{
    internal static class ComConstants
    {
        public const int INTERFACE_USES_SECURITY_MANAGER  /* Microsoft naming convention */ = 0x00000008;
    }
}
