/*
 * Serializes an XmlDocument to a string. Beautify indents with four spaces and writes new lines as
 * Environment.NewLine, while SaveToString uses the default writer settings.
 */
using System.IO;
using System.Xml;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.UrlRewriting.Mergers
{
    public static class ProducerXmlExtensions
    {
        public static string Beautify(this XmlDocument doc)
        {
            var settings = new XmlWriterSettings
                           {
                               Indent = true,
                               IndentChars = "    ",
                               NewLineChars = System.Environment.NewLine,
                               NewLineHandling = NewLineHandling.Replace
                           };
            using (var strWriter = new StringWriter())
            {
                using (var writer = XmlWriter.Create(strWriter, settings))
                {
                    doc.WriteTo(writer);
                    // The writer buffers its output, so it is flushed before the StringWriter's
                    // buffer is read.
                    writer.Flush();
                    return strWriter.GetStringBuilder().ToString();
                }
            }
        }

        public static string SaveToString(this XmlDocument doc)
        {
            using (var strWriter = new StringWriter())
            {
                using (var writer = XmlWriter.Create(strWriter))
                {
                    doc.WriteTo(writer);
                    writer.Flush();
                    return strWriter.GetStringBuilder().ToString();
                }
            }
        }
    }
}
