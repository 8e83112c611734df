// Stand-in for the maker's Ralvenor.VoyagerLibrary: reading and writing typed values in XML documents.
namespace Ralvenor.VoyagerLibrary.Common
{
    using System;
    using System.ComponentModel;
    using System.Globalization;
    using System.IO;
    using System.Runtime.CompilerServices;
    using System.Text;
    using System.Xml;

    public static class XmlHelper
    {
        public enum ReadType
        {
            AllowEmpty,
            NotEmpty
        }

        // A value that is not present leaves the caller's "out" variable as it was (its default
        // stays in force): Unsafe.SkipInit takes the variable as it is instead of clearing it.

        public static void ReadAttribute<T>(out T value, XmlAttribute attribute) =>
            ReadAttribute(CultureInfo.InvariantCulture, out value, attribute);

        public static void ReadAttribute<T>(out T value, XmlAttribute attribute, T fallBackTo) =>
            ReadAttribute(CultureInfo.InvariantCulture, out value, attribute, fallBackTo);

        public static void ReadAttribute<T>(IFormatProvider provider, out T value, XmlAttribute attribute)
        {
            Unsafe.SkipInit(out value);
            if (attribute != null && TryConvert(attribute.Value, provider, out T result)) value = result;
        }

        public static void ReadAttribute<T>(IFormatProvider provider, out T value, XmlAttribute attribute, T fallBackTo) =>
            value = attribute != null && TryConvert(attribute.Value, provider, out T result) ? result : fallBackTo;

        public static void ReadNode<T>(out T value, XmlNode node)
        {
            Unsafe.SkipInit(out value);
            if (node != null && TryConvert(node.InnerText, CultureInfo.InvariantCulture, out T result)) value = result;
        }

        public static void ReadNode<T>(out T value, XmlNode node, T fallBackTo) =>
            value = node != null && TryConvert(node.InnerText, CultureInfo.InvariantCulture, out T result) ? result : fallBackTo;

        public static void ReadNode(out string value, XmlNode parentNode, string childNodeName, ReadType readType)
        {
            Unsafe.SkipInit(out value);
            var node = parentNode?.SelectSingleNode(childNodeName);
            if (node == null) return;
            var text = node.InnerText;
            if (readType == ReadType.AllowEmpty || !string.IsNullOrEmpty(text)) value = text;
        }

        public static string ReadAttributeValue(XmlNode node, string attributeName) => node?.Attributes?[attributeName]?.Value;

        public static void WriteAttribute(XmlNode node, string attributeName, object value)
        {
            var doc = node as XmlDocument ?? node.OwnerDocument;
            var attribute = node.Attributes[attributeName] ?? node.Attributes.Append(doc.CreateAttribute(attributeName));
            attribute.Value = value is IFormattable f ? f.ToString(null, CultureInfo.InvariantCulture) : value?.ToString() ?? string.Empty;
        }

        public static XmlDocument CreateDocument() => CreateDocument(Encoding.UTF8);

        public static XmlDocument CreateDocument(Encoding encoding)
        {
            var doc = new XmlDocument();
            doc.AppendChild(doc.CreateXmlDeclaration("1.0", encoding.WebName, null));
            return doc;
        }

        public static XmlDocument CreateXmlDocumentFromString(string xml)
        {
            var doc = new XmlDocument();
            if (!string.IsNullOrEmpty(xml)) doc.LoadXml(xml);
            return doc;
        }

        public static XmlDocument LoadXmlDocumentFromFile(string filePath)
        {
            var doc = new XmlDocument();
            doc.Load(filePath);
            return doc;
        }

        public static void SaveXmlDocumentToFile(XmlDocument doc, string filePath)
        {
            var folder = Path.GetDirectoryName(Path.GetFullPath(filePath));
            if (!Directory.Exists(folder)) Directory.CreateDirectory(folder);
            doc.Save(filePath);
        }

        internal static bool TryConvert<T>(string text, IFormatProvider provider, out T result)
        {
            result = default;
            var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            if (type == typeof(string)) { result = (T)(object)text; return true; }
            if (string.IsNullOrEmpty(text)) return false;
            object o;
            if (type == typeof(bool))
            {
                if (!bool.TryParse(text, out var b)) { if (text == "1" || text == "0") b = text == "1"; else return false; }
                o = b;
            }
            else if (type.IsEnum)
            {
                try { o = Enum.Parse(type, text, true); }
                catch (ArgumentException) { return false; }
            }
            else if (type == typeof(Guid))
            {
                if (!Guid.TryParse(text, out var g)) return false;
                o = g;
            }
            else if (type == typeof(DateTime))
            {
                if (!DateTime.TryParse(text, provider, DateTimeStyles.None, out var d)) return false;
                o = d;
            }
            else
            {
                try { o = type.IsPrimitive || type == typeof(decimal) ? Convert.ChangeType(text, type, provider) : TypeDescriptor.GetConverter(type).ConvertFromString(null, provider as CultureInfo, text); }
                catch (Exception x) when (x is FormatException || x is InvalidCastException || x is OverflowException || x is NotSupportedException || x is ArgumentException) { return false; }
            }
            result = (T)o;
            return true;
        }
    }
}
