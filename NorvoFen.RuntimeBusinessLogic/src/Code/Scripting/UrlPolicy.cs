/*
 * Holds a single URL policy value, DisAllow, which is explicitly 3 rather than the implicit 0.
 */
using NorvoFen.RuntimeBase.Code.Webbing.Entities;
using NorvoFen.RuntimeBusinessLogic.Properties;
using XmlDocument = NorvoFen.RuntimeBase.Code.Xml.XmlDocument;

namespace NorvoFen.RuntimeBusinessLogic.Code.Scripting
{
    internal enum UrlPolicy
    {
        DisAllow = 3
    }
}
