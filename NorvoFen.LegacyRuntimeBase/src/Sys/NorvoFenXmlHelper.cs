using System;
using System.Text.RegularExpressions;
using System.Xml;
using Ralvenor.VoyagerLibrary.Common;

namespace NorvoFen.LegacyRuntimeBase.Sys
{
  /// <summary>
  /// Provides generic XML processing methods.
  /// </summary>
  public static class NorvoFenXmlHelper
  {
    /// <summary>The invalid xml characters regex.</summary>
    private static Regex _rx;

    /// <summary>
    /// Cleans the invalid XML characters.
    /// </summary>
    /// <param name="xml">The xml.</param>
    /// <returns>Cleaned XML.</returns>
    public static string CleanInvalidXmlCharacters(string xml)
    {
      // Null and empty input are returned as is.
      if (string.IsNullOrEmpty(xml))
        return xml;

      // From xml spec valid chars: 
      // #x9 | #xA | #xD | [#x20-#xD7FF] | [#xE000-#xFFFD] | [#x10000-#x10FFFF]     
      // any Unicode character, excluding the surrogate blocks, FFFE, and FFFF.

      if (_rx == null) 
        _rx = new Regex(@"[\x01-\x08\x0B\x0C\x0E-\x1F]", RegexOptions.Compiled);

      return _rx.Replace(xml, string.Empty);
    }

    /// <summary>
    /// Reads a xml node value.
    /// </summary>
    /// <param name="readValue">The value read.</param>
    /// <param name="node">The xml node to read.</param>
    private static void ReadNode(out string readValue, XmlNode node)
    {
      // An element's Value is null, so a selected element yields its text content.
      if (node != null)
      {
        readValue = node.Value ?? node.InnerText ?? string.Empty;
      }
      else
      {
        readValue = string.Empty;
      }
    }

    /// <summary>
    /// Read node by the specified parent node.
    /// </summary>
    /// <param name="readValue">Read value.</param>
    /// <param name="nodeParent">The parent node.</param>
    /// <param name="fieldValueCarrier">The field value carrier.</param>
    /// <param name="readType">The kind of read to perform.</param>
    public static void ReadNode(out string readValue, XmlNode nodeParent, string fieldValueCarrier, ReadType readType)
    {
      // readValue is never null on return. It is empty when the parent, the selected node or the
      // attribute is missing.
      readValue = string.Empty;
      if (nodeParent != null)
      {
        switch (readType)
        {
          case ReadType.ReadNodeValue:
            // fieldValueCarrier is an XPath relative to nodeParent; a malformed expression throws
            // XPathException.
            if (nodeParent.HasChildNodes)
            {
              ReadNode(out readValue, nodeParent.SelectSingleNode(fieldValueCarrier));
            }

            break;
          case ReadType.ReadAttributeValue:
            XmlAttributeCollection attributesCollection = nodeParent.Attributes;
            if (attributesCollection != null)
            {
              // Looks the attribute up by name; fieldValueCarrier is not evaluated as XPath here.
              var xmlAttribute = attributesCollection[fieldValueCarrier];
              if (xmlAttribute != null)
              {
                readValue = xmlAttribute.Value;
              }
            }

            break;
          case ReadType.ReadCdataSection:
            if (nodeParent.HasChildNodes)
            {
              var childrenNode = nodeParent.SelectSingleNode(fieldValueCarrier);
              if (childrenNode != null)
              {
                ReadCdataSection(out readValue, childrenNode);
              }
            }

            break;
          case ReadType.Optional:
          case ReadType.Required:
          case ReadType.Mandatory:
            // The template XML holds a field either as an attribute (type, name) or as a child
            // element with text or CDATA (the other columns).
            var attribute = nodeParent.Attributes?[fieldValueCarrier];
            if (attribute != null)
            {
              readValue = attribute.Value;
            }
            else if (nodeParent.SelectSingleNode(fieldValueCarrier) is XmlElement element)
            {
              readValue = element.InnerText;
            }

            break;
        }

        if (readValue == null)
        {
          readValue = string.Empty;
        }
      }
    }

    /// <summary>
    /// Reads the CDATA section.
    /// </summary>
    /// <param name="readValue">The read value.</param>
    /// <param name="nodeParent">The parent node.</param>
    private static void ReadCdataSection(out string readValue, XmlNode nodeParent)
    {
      readValue = string.Empty;
      // Only the first child is examined, and its type must be exactly XmlCDataSection. A text
      // node ahead of the CDATA yields an empty string.
      if (nodeParent != null && nodeParent.FirstChild != null && nodeParent.FirstChild.GetType() == typeof(XmlCDataSection))
      {
        readValue = nodeParent.FirstChild.Value;
      }
    }

    /// <summary>
    /// Represents a node read type.
    /// </summary>
    public enum ReadType
    {
      /// <summary>Read node value</summary>
      ReadNodeValue, 

      /// <summary>Read attribute value</summary>
      ReadAttributeValue,

      /// <summary>Read CDATA section value</summary>
      ReadCdataSection,

      /// <summary>Read the attribute of that name, or else the text of the child element (a template XML field that may be missing)</summary>
      Optional,

      /// <summary>As Optional, for a field that the template XML always has</summary>
      Required,

      /// <summary>As Required</summary>
      Mandatory
    }
  }
}
