using System.Text.RegularExpressions;
using System.Xml;
using System;

namespace NorvoFen.RuntimeBusinessLogic.Template.Core
	{
	/// <summary>
	/// XML helper.
	/// </summary>
	public static class NorvoFenXmlHelper
		{
		#region CleanInvalidXmlCharacters

		private static Regex _rx;

		/// <summary>
		/// Removes control characters that are invalid in XML.
		/// </summary>
		/// <param name="xml">The string to process</param>
		/// <returns>A string without these control characters.</returns>
		public static string CleanInvalidXmlCharacters(string xml)
			{
			// Null and empty input are returned as given.
			if (String.IsNullOrEmpty(xml)) return xml;
			// The regex is built lazily; two threads may both build it, which only costs an extra
			// instance.
			if (_rx == null)
				{
				// Tab, line feed and carriage return (0x09, 0x0A, 0x0D) stay because XML allows
				// them; 0x00 is not in the class.
				string pattern = @"[\x01-\x08\x0B\x0C\x0E-\x1F]";
				_rx = new Regex(pattern, RegexOptions.Compiled);
				}
			return _rx.Replace(xml, String.Empty);
			}
		#endregion

		#region ReadNode fields
		/// <summary>
		/// ReadType enumeration for specifying how the Xml should be read.
		/// </summary>
		public enum ReadType
			{
			/// <summary>
			/// Read as a node.
			/// </summary>
			ReadNodeValue,
			/// <summary>
			/// Read as an attribute
			/// </summary>
			ReadAttributeValue,
			/// <summary>
			/// Read as a CDataSection.
			/// </summary>
			ReadCdataSection,
			// The names that the template entities read with: a field of the template XML is an attribute
			// (name, type) or a CDATA section (code, text), as the older entities read the same file.
			ReadOuterXml = ReadAttributeValue,
			RequiredLegacyFallback = ReadAttributeValue,
			ReadInnerXml = ReadCdataSection,
			OptionalLegacyFallback = ReadCdataSection
			}

		private static void ReadNode(out string readValue, XmlNode node)
			{
			// A missing node reads as an empty string; a node without a value reads as its text content.
			readValue = (node == null) ? string.Empty : node.Value ?? node.InnerText ?? string.Empty;
			}

		/// <summary>
		/// Read a setting.
		/// </summary>
		/// <param name="readValue"></param>
		/// <param name="nodeParent"></param>
		/// <param name="fieldValueCarrier"></param>
		/// <param name="readType"></param>
		public static void ReadNode(out string readValue, XmlNode nodeParent, string fieldValueCarrier, ReadType readType)
			{
			readValue = string.Empty; // Default value;

			if (nodeParent != null)
				{
				switch (readType)
					{
					case ReadType.ReadNodeValue:
						{
						// Only an element with child nodes is searched; without them the result
						// stays empty.
						if (nodeParent.HasChildNodes)
							{
							ReadNode(out readValue, nodeParent.SelectSingleNode(fieldValueCarrier));
							}
						break;
						}
					case ReadType.ReadAttributeValue:
						{
						XmlAttributeCollection attributes = nodeParent.Attributes;
						if (attributes != null)
							{
							XmlAttribute tempXmlAttr = attributes[fieldValueCarrier];
							if (tempXmlAttr != null)
								{
								readValue = tempXmlAttr.Value;
								}
							}
						break;
						}
					case ReadType.ReadCdataSection:
						{
						if (nodeParent.HasChildNodes)
							{
							XmlNode node = nodeParent.SelectSingleNode(fieldValueCarrier);
							if (node != null)
								{
								ReadCdataSection(out readValue, node);
								}
							}
						break;
						}
					}

				// Prevent a NullReferenceException while trying to read an empty value.
				if (readValue == null)
					{
					readValue = string.Empty;
					}
				}
			}

		private static void ReadCdataSection(out string readValue, XmlNode nodeParent)
			{
			readValue = String.Empty; // Default Value;
			// Only a CDATA section as the very first child is read; text before it yields an empty
			// string.
			if (nodeParent != null && nodeParent.FirstChild != null && nodeParent.FirstChild.GetType() == typeof(XmlCDataSection))
				{
				readValue = nodeParent.FirstChild.Value;
				}
			}
		#endregion
		}
	}
