// Stand-in for RssToolkit's RssDocument: writes its channel and items as an RSS 2.0 document.
using System.IO;
using System.Text;
using System.Xml;

namespace RssToolkit.Rss
{
    public class RssDocument
    {
        public string Version { get; set; } = @"2.0";

        public RssChannel Channel { get; set; }

        public string ToXml(DocumentType documentType)
        {
            var text = new StringWriter();
            using (var writer = XmlWriter.Create(text, new XmlWriterSettings { Indent = true, Encoding = Encoding.UTF8 }))
            {
                writer.WriteStartDocument();
                writer.WriteStartElement(@"rss");
                writer.WriteAttributeString(@"version", Version);
                if (Channel != null)
                {
                    writer.WriteStartElement(@"channel");
                    write(writer, @"title", Channel.Title);
                    write(writer, @"link", Channel.Link);
                    write(writer, @"description", Channel.Description);
                    write(writer, @"pubDate", Channel.PubDate);
                    write(writer, @"lastBuildDate", Channel.LastBuildDate);
                    foreach (var item in Channel.Items ?? new System.Collections.Generic.List<RssItem>())
                    {
                        writer.WriteStartElement(@"item");
                        write(writer, @"title", item.Title);
                        write(writer, @"link", item.Link);
                        write(writer, @"description", item.Description);
                        write(writer, @"pubDate", item.PubDate);
                        write(writer, @"guid", item.Guid?.Text);
                        writer.WriteEndElement();
                    }
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
                writer.WriteEndDocument();
            }
            return text.ToString();
        }

        private static void write(XmlWriter writer, string name, string value)
        {
            if (value != null) writer.WriteElementString(name, value);
        }
    }
}
