/*
 * Named HRESULT codes used across COM calls. Failure codes are negative because their severity bit
 * is the sign bit of the int base type, while S_OK and S_FALSE are both success values.
 */
using System.Xml;
using System.Runtime.Serialization.Formatters.Binary;
using NorvoFen.RuntimeBusinessLogic.Properties;
using NorvoFen.RuntimeBase.Code.Scripting;
using XmlDocument = NorvoFen.RuntimeBase.Code.Xml.XmlDocument;

namespace NorvoFen.RuntimeBusinessLogic.Code.Scripting
{
    internal enum HRESULT : int
    {
        TYPE_E_ELEMENTNOTFOUND = -2147319765,
        SCRIPT_E_REPORTED = -2147352319,
        E_NOTIMPL = -2147467263,
        E_NOINTERFACE = -2147467262,
        S_OK = 0,
        S_FALSE = 1
    }
}
