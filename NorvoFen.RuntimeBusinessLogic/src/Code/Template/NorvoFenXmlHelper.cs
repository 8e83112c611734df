/*
 * Helpers for XML text: one removes control characters that XML 1.0 does not allow, and the others
 * read string values from nodes, giving empty strings in place of null.
 */
using System;
using Zeta.EnterpriseLibrary.Common.IO;
using Zeta.EnterpriseLibrary.Common;
using Zeta.EnterpriseLibrary.Data;
using Zeta.EnterpriseLibrary.Exceptions;
using NorvoFen.RuntimeBusinessLogic.Code.AppHost;
using NorvoFen.RuntimeBusinessLogic.Code.Sys;
using NorvoFen.RuntimeBusinessLogic.Code.Template.Language;
using NorvoFen.RuntimeBusinessLogic.Code.Template.SourceManagement;
using NorvoFen.RuntimeBusinessLogic.Code.Template.SourceManagement.EditedItems;
using NorvoFen.RuntimeBusinessLogic.Code.Template.Zml;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Entities;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.Versioning;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Code.Template.Templating;
using NorvoFen.RuntimeBusinessLogic.Code.Template.Entities;
using NorvoFen.RuntimeBase.Code.Producer.Code.Template.SourceManagement;
using System.Xml;
using System.Text.RegularExpressions;

namespace NorvoFen.RuntimeBusinessLogic.Code.Template
{
	public static class NorvoFenXmlHelper
	{
		/// <summary>
		/// Created lazily on the first non-empty call and reused afterwards.
		/// </summary>
		private static Regex _rx;

		public static string CleanInvalidXmlCharacters(string xml)
		{
			if (String.IsNullOrEmpty(xml))
			{
				return xml;
			}

			if (_rx == null)
			{
				// Removes U+0001–U+0008, U+000B, U+000C and U+000E–U+001F; tab, line feed and
				// carriage return stay.
				_rx = new Regex("[\\x01-\\x08\\x0B\\x0C\\x0E-\\x1F]", RegexOptions.Compiled);
			}

			return _rx.Replace(xml, String.Empty);
		}

		public enum ReadType
		{
			ReadNodeValue,
			ReadAttributeValue,
			ReadCDATASection
		}

		public static void ReadNode(out string readValue, XmlNode node)
		{
			// Element nodes have a null Value, so for them the inner text is used.
			readValue = node.Value ?? node.InnerText ?? String.Empty;
		}

		/// <summary>
		/// fieldValueCarrier is an XPath relative to nodeParent for the node and CDATA modes, and
		/// an attribute name for the attribute mode.
		/// </summary>
		public static void ReadNode(out string readValue, XmlNode nodeParent, string fieldValueCarrier, ReadType readType)
		{
			readValue = String.Empty;

			switch (readType)
			{
				case ReadType.ReadNodeValue:

					if (nodeParent.HasChildNodes)
					{
						// SelectSingleNode returns only the first match; with no match readValue
						// stays empty.
						XmlNode valueNode = nodeParent.SelectSingleNode(fieldValueCarrier);
						if (valueNode != null)
						{
							ReadNode(out readValue, valueNode);
						}
					}

					break;

				case ReadType.ReadAttributeValue:

					XmlAttribute attribute = nodeParent.Attributes[fieldValueCarrier];
					if (attribute != null)
					{
						readValue = attribute.Value;
					}

					break;

				case ReadType.ReadCDATASection:

					if (nodeParent.HasChildNodes)
					{
						XmlNode node = nodeParent.SelectSingleNode(fieldValueCarrier);
						// The selected node may be null; ReadCDATASection then leaves the value
						// empty.
						ReadCDATASection(out readValue, node);
					}
					break;
			}
			// Makes sure callers always get a non-null string, whichever mode ran.
			if (readValue == null)
			{
				readValue = String.Empty;
			}
		}

		public static void ReadCDATASection(out string readValue, XmlNode nodeParent)
		{
			readValue = String.Empty;

			// Only a first child whose type is exactly XmlCDataSection counts; whitespace or text
			// before the CDATA section makes the result empty.
			if (nodeParent != null && nodeParent.FirstChild != null && nodeParent.FirstChild.GetType() == typeof(XmlCDataSection))
			{
				readValue = nodeParent.FirstChild.Value;
			}
		}
	}
}
