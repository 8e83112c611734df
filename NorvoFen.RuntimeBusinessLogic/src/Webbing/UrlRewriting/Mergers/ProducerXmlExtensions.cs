/*
 * XML helpers: a validity check that parses the text and reports any parse failure as false, and
 * two extension methods that serialise an XmlDocument to a string, one indented and one with
 * default writer settings.
 */
using System.IO;
using System.Xml;
using NorvoFen.CommonInterfaces;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.UrlRewriting.Mergers
{
    public static class ProducerXmlExtensions
    {
        public static bool IsValidXml(string xml, string context)
        {
            try
            {
                // Null or whitespace counts as invalid without any parsing.
                if (string.IsNullOrWhiteSpace(xml))
                {
                    return false;
                }

                XmlDocument doc = new XmlDocument();
                doc.LoadXml(xml);
                return true;
            }
            catch (XmlException x)
            {
                // Only XmlException is caught; it is logged with the context and the full XML
                // text, and other exceptions propagate to the caller.
                LogAndTraceHelper.LogWarn(x, $"Ignoriere XML-Exception während der Prüfung auf valides XML. Kontext: „{context}“, XML: „{xml}“.");
                return false;
            }
        }

        public static string Beautify(this XmlDocument doc)
        {
            // Indents with four spaces and replaces every newline in content with
            // Environment.NewLine.
            XmlWriterSettings settings = new XmlWriterSettings
            {
                Indent = true,
                IndentChars = "    ",
                NewLineChars = System.Environment.NewLine,
                NewLineHandling = NewLineHandling.Replace
            };
            using (StringWriter sw = new StringWriter())
            using (XmlWriter writer = XmlWriter.Create(sw, settings))
            {
                doc.WriteTo(writer);
                // Flushes before reading the StringWriter, because the return happens while the
                // XmlWriter is still open and buffered output would otherwise be missing.
                writer.Flush();
                return sw.GetStringBuilder().ToString();
            }
        }

        public static string SaveToString(this XmlDocument doc)
        {
            using (StringWriter sw = new StringWriter())
            using (XmlWriter writer = XmlWriter.Create(sw))
            {
                doc.WriteTo(writer);
                writer.Flush();
                return sw.GetStringBuilder().ToString();
            }
        }

    }
}
