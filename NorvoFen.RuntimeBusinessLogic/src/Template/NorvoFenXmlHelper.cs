/*
 * Helpers for XML text: stripping characters that XML does not allow, and reading a value from a
 * child node, an attribute or a CDATA section. Each read method returns a non-null string, using
 * empty when nothing is found.
 */
using System;
using System.Text.RegularExpressions;
using System.Xml;

namespace NorvoFen.RuntimeBusinessLogic.Template
{
	public static class NorvoFenXmlHelper
	{
		public enum ReadType { ReadNodeValue, ReadAttributeValue, ReadCdataSection }

		private static Regex _rx;

		public static String CleanInvalidXmlCharacters(String xml) 
		{
			if (String.IsNullOrEmpty(xml))
				return xml;

			if (_rx == null)
			{
				// Matches the C0 control characters except tab, line feed and carriage return,
				// which are not allowed in XML 1.0; the compiled regex is built on first use and
				// then reused.
				_rx = new Regex("[\\x01-\\x08\\x0B\\x0C\\x0E-\\x1F]", RegexOptions.Compiled);
			}
			return _rx.Replace(xml, String.Empty);
		}

		private static void ReadNode(out String readValue, XmlNode node)
		{
			if (node != null)
			{
				// Attribute and text nodes carry Value; an element's Value is null, so its
				// InnerText is used instead.
				readValue = node.Value ?? node.InnerText ?? String.Empty;
			}
			else
				readValue = String.Empty;
		}

		public static void ReadNode(out String readValue, XmlNode nodeParent, String fieldValueCarrier, ReadType readType)
		{
			// Starts out empty, so a null parent, a missing attribute or an unmatched path all
			// give an empty string.
			readValue = String.Empty;

			if (nodeParent != null)
			{
				switch (readType)
				{
					case ReadType.ReadNodeValue:
						// An element with attributes but no children yields empty here, even when
						// the path would match.
						if (nodeParent.HasChildNodes)
						{
							// The value of the selected node is read, or the text of an element.
							ReadNode(out readValue, nodeParent.SelectSingleNode(fieldValueCarrier));
						}
						break;
					case ReadType.ReadAttributeValue:
						XmlAttributeCollection attributes = nodeParent.Attributes;
						if (attributes != null)
						{
							XmlAttribute attribute = attributes[fieldValueCarrier];
							if (attribute != null)
							{
								readValue = attribute.Value;
							}
						}
						break;
					case ReadType.ReadCdataSection:
						if (nodeParent.HasChildNodes)
						{
							XmlNode childNode = nodeParent.SelectSingleNode(fieldValueCarrier);
							if (childNode != null)
							{
								ReadCdataSection(out readValue, childNode);
							}
						}
						break;
				}

				if (readValue == null)
					readValue = String.Empty;
			}
		}

		private static void ReadCdataSection(out String readValue, XmlNode nodeParent)
		{
			readValue = String.Empty;

			// Only the first child is looked at, and only when it is a CDATA section; text before
			// the CDATA gives empty.
			if (nodeParent != null && nodeParent.FirstChild != null && nodeParent.FirstChild.GetType() == typeof (XmlCDataSection))
			{
				readValue = nodeParent.FirstChild.Value;
			}
		}
	}
}
