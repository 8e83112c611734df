/*
 * Declares a sealed class with no members in the XML serialization namespace.
 */
namespace NorvoFen.RuntimeBase.Code.XmlSerialization
{
    public sealed class ZetaXmlSerializationHelper
    {
    }
}
