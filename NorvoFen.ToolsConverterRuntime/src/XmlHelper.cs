/*
 * Loads XML strings into documents and reads values from nodes. The public ReadNode uses ReadType
 * to decide what fieldValueCarrier names: an XPath to a child whose value or text is read, or an
 * attribute. It can also name a child whose leading CDATA section is read, or an attribute with
 * the child element's text as fallback. The first and third cases go to private helpers. Every
 * path of the public ReadNode that returns ends with a string, empty rather than null, and
 * NotEmpty throws XmlException when nothing is found.
 */
using System.Xml;

namespace NorvoFen.ToolsConverterRuntime.Tools
{
  /// <summary/>
  public static class XmlHelper
  {
    /// <summary/>
    public static XmlDocument CreateXmlDocumentFromString(string xml)
    {
      XmlDocument resultDocument = new XmlDocument();
      // Null or empty text yields an empty document; malformed text makes LoadXml throw
      // XmlException.
      if (!string.IsNullOrEmpty(xml))
        resultDocument.LoadXml(xml);

      return resultDocument;
    }

    /// <summary/>
    public static string ReadAttributeValue(this XmlNode node, string key)
    {
      // Null is returned for a null node, for a node without an attribute collection such as a
      // text node, or for a missing attribute.
      if (node?.Attributes == null)
        return null;

      XmlAttribute attrib = node.Attributes[key];
      if (attrib != null)
        return attrib.Value;

      return null;
    }

    /// <summary/>
    private static void ReadNode(out string readValue, XmlNode node)
    {
      if (node != null)
      {
        // For an element node Value is null, so this returns its text content.
        readValue = node.Value ?? node.InnerText ?? string.Empty;
      }
      else
      {
        readValue = string.Empty;
      }
    }

    /// <summary/>
    public static void ReadNode(out string readValue, XmlNode nodeParent, string fieldValueCarrier, ReadType readType)
    {
      // Preset so that a null parent or an unmatched case returns an empty string.
      readValue = string.Empty;
      if (nodeParent != null)
      {
        switch (readType)
        {
          case ReadType.ReadNodeValue:
            // Without children the XPath is not evaluated; a missing child also ends as an empty
            // string through the private ReadNode.
            if (nodeParent.HasChildNodes)
            {
              XmlNode node;
              ReadNode(out readValue, node = nodeParent.SelectSingleNode(fieldValueCarrier));
            }
            break;
          case ReadType.ReadAttributeValue:
            {
              XmlAttributeCollection attrColl = nodeParent.Attributes;
              if (attrColl != null)
              {
                // Here fieldValueCarrier is an attribute name, not an XPath.
                XmlAttribute attr = attrColl[fieldValueCarrier];
                if (attr != null)
                {
                  readValue = attr.Value;
                }
              }
            }
            break;
          case ReadType.ReadCdataSection:
            if (nodeParent.HasChildNodes)
            {
              XmlNode node = nodeParent.SelectSingleNode(fieldValueCarrier);
              if (node != null)
              {
                ReadCdataSection(out readValue, node);
              }
            }
            break;
          case ReadType.AllowEmpty:
          case ReadType.NotEmpty:
            // An attribute of that name is read, else the text of the child element.
            readValue = nodeParent.Attributes?[fieldValueCarrier]?.Value ?? nodeParent.SelectSingleNode(fieldValueCarrier)?.InnerText;
            // An attribute that exists but is empty wins over the child element, so NotEmpty then
            // throws even when the child has text. For example, <r k=""><k>v</k></r> with "k"
            // fails.
            if (readType == ReadType.NotEmpty && string.IsNullOrEmpty(readValue))
              throw new XmlException("Value '" + fieldValueCarrier + "' is missing or empty.");
            break;
        }

        // Reached when AllowEmpty finds neither an attribute nor a child, so callers get an empty
        // string instead of null.
        if (readValue == null)
        {
          readValue = string.Empty;
        }
      }
    }

    /// <summary/>
    private static void ReadCdataSection(out string readValue, XmlNode nodeParent)
    {
      readValue = string.Empty;
      // The exact type test means the first child must itself be the CDATA section; a text node
      // before it yields an empty string.
      if (nodeParent != null && nodeParent.FirstChild != null && nodeParent.FirstChild.GetType() == typeof(XmlCDataSection))
      {
        readValue = nodeParent.FirstChild.Value;
      }
    }

    /// <summary/>
    public enum ReadType
    {
      /// <summary/>
      ReadNodeValue,
      /// <summary/>
      ReadAttributeValue,
      /// <summary/>
      ReadCdataSection,
      /// <summary/>
      AllowEmpty,
      /// <summary/>
      NotEmpty
    }
  }
}
