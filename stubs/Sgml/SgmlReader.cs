// Stand-in for SgmlReader (namespace Sgml): reads HTML from InputStream as XML; HtmlAgilityPack parses it, an XmlReader walks the result.
using System;
using System.IO;
using System.Xml;
using HtmlAgilityPack;

namespace Sgml
{
    public class SgmlReader : XmlReader
    {
        private XmlReader _inner;
        private string _baseUri = string.Empty;

        public bool IgnoreDtd { get; set; }
        public string DocType { get; set; }
        public TextReader InputStream { get; set; }
        /// <summary>Where the HTML parse errors are written, one a line.</summary>
        public TextWriter ErrorLog { get; set; }

        public void SetBaseUri(string uri) => _baseUri = uri ?? string.Empty;

        /// <summary>Parsed on first use, so the settings above may be set in any order.</summary>
        private XmlReader inner
        {
            get
            {
                if (_inner == null)
                {
                    var html = new HtmlDocument { OptionOutputAsXml = true, OptionFixNestedTags = true };
                    html.LoadHtml(InputStream?.ReadToEnd() ?? string.Empty);
                    foreach (var error in html.ParseErrors)
                        ErrorLog?.WriteLine($"({error.Line},{error.LinePosition}): {error.Reason}");
                    var xml = new StringWriter();
                    html.Save(xml);
                    _inner = Create(new StringReader(xml.ToString()), new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore });
                }
                return _inner;
            }
        }

        public override XmlNodeType NodeType => inner.NodeType;
        public override string LocalName => inner.LocalName;
        public override string Name => inner.Name;
        public override string NamespaceURI => inner.NamespaceURI;
        public override string Prefix => inner.Prefix;
        public override string Value => inner.Value;
        public override int Depth => inner.Depth;
        public override string BaseURI => _baseUri;
        public override bool IsEmptyElement => inner.IsEmptyElement;
        public override int AttributeCount => inner.AttributeCount;
        public override bool EOF => inner.EOF;
        public override ReadState ReadState => inner.ReadState;
        public override XmlNameTable NameTable => inner.NameTable;
        public override string GetAttribute(string name) => inner.GetAttribute(name);
        public override string GetAttribute(string name, string namespaceURI) => inner.GetAttribute(name, namespaceURI);
        public override string GetAttribute(int i) => inner.GetAttribute(i);
        public override bool MoveToAttribute(string name) => inner.MoveToAttribute(name);
        public override bool MoveToAttribute(string name, string ns) => inner.MoveToAttribute(name, ns);
        public override bool MoveToFirstAttribute() => inner.MoveToFirstAttribute();
        public override bool MoveToNextAttribute() => inner.MoveToNextAttribute();
        public override bool MoveToElement() => inner.MoveToElement();
        public override bool ReadAttributeValue() => inner.ReadAttributeValue();
        public override bool Read() => inner.Read();
        public override string LookupNamespace(string prefix) => inner.LookupNamespace(prefix);
        public override void ResolveEntity() => inner.ResolveEntity();
    }
}
