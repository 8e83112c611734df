// Stand-in for the maker's Ralvenor.EnterpriseLibrary (XmlHelper): reading attributes and nodes, loading and saving documents.
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;

namespace Ralvenor.EnterpriseLibrary.Common
{
    /// <summary>
    /// Typed reads of XML attributes and node texts. A missing attribute or node gives the
    /// default value passed in, else the type's empty value (an empty string for text).
    /// </summary>
    public static class XmlHelper
    {
        public static void ReadAttribute<T>(out T value, XmlAttribute attribute)
        {
            value = ConvertText<T>(attribute == null ? null : attribute.Value, null);
        }

        public static void ReadAttribute<T>(out T value, XmlAttribute attribute, object defaultValue)
        {
            value = ConvertText<T>(attribute == null ? null : attribute.Value, defaultValue);
        }

        public static void ReadNode<T>(out T value, XmlNode node)
        {
            value = ConvertText<T>(node == null ? null : node.InnerText, null);
        }

        public static XmlDocument CreateDocument()
        {
            return CreateDocument(Encoding.UTF8);
        }

        /// <summary>
        /// A new document that holds only the XML declaration with the given encoding.
        /// </summary>
        public static XmlDocument CreateDocument(Encoding encoding)
        {
            var doc = new XmlDocument();
            doc.AppendChild(doc.CreateXmlDeclaration("1.0", encoding.WebName, null));
            return doc;
        }

        public static XmlDocument LoadXmlDocumentFromFile(string filePath)
        {
            var doc = new XmlDocument();
            using (var stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                doc.Load(stream);
            }
            return doc;
        }

        public static void SaveXmlDocumentToFile(XmlDocument document, string filePath)
        {
            var folder = Path.GetDirectoryName(Path.GetFullPath(filePath));
            if (!string.IsNullOrEmpty(folder))
            {
                Directory.CreateDirectory(folder);
            }
            document.Save(filePath);
        }

        internal static T ConvertText<T>(string text, object defaultValue)
        {
            var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            if (text == null)
            {
                if (defaultValue == null)
                {
                    return typeof(T) == typeof(string) ? (T)(object)string.Empty : default(T);
                }
                if (defaultValue is T)
                {
                    return (T)defaultValue;
                }
                text = Convert.ToString(defaultValue, CultureInfo.InvariantCulture);
            }

            object result;
            if (type == typeof(string))
            {
                result = text;
            }
            else if (type == typeof(bool))
            {
                result = ConvertHelper.ToBoolean(text, defaultValue is bool && (bool)defaultValue);
            }
            else if (type == typeof(int))
            {
                result = ConvertHelper.ToInt32(text, ConvertHelper.ToInt32(defaultValue));
            }
            else if (type == typeof(long))
            {
                result = ConvertHelper.ToInt64(text, ConvertHelper.ToInt64(defaultValue));
            }
            else if (type == typeof(double))
            {
                result = ConvertHelper.ToDouble(text, ConvertHelper.ToDouble(defaultValue));
            }
            else if (type == typeof(DateTime))
            {
                result = ConvertHelper.ToDateTime(text, ConvertHelper.ToDateTime(defaultValue));
            }
            else if (type == typeof(Guid))
            {
                Guid g;
                result = Guid.TryParse(text, out g) ? g : (defaultValue is Guid ? (Guid)defaultValue : Guid.Empty);
            }
            else if (type.IsEnum)
            {
                try
                {
                    result = Enum.Parse(type, text, true);
                }
                catch (ArgumentException)
                {
                    return defaultValue is T ? (T)defaultValue : default(T);
                }
            }
            else
            {
                try
                {
                    result = Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
                }
                catch (Exception x) when (x is FormatException || x is InvalidCastException || x is OverflowException)
                {
                    return defaultValue is T ? (T)defaultValue : default(T);
                }
            }
            return (T)result;
        }
    }
}
