/*
 * Holds the annotation text of a style field as one multi-line string, kept only for the designer
 * GUI and not for rendering. LoadValues reads the text from a "text" child element, converts
 * literals to escapes and normalizes every line break to CRLF. StoreValues writes it back through
 * the opposite conversion. Text and ListValues both read and write the same backing field.
 */
using System;

using System.Data.Common;
using System.Windows.Forms;
using System.Xml;
using System.Xml.XPath;

using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Dependencies;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages;

using Ralvenor.EnterpriseLibrary.Common;

using NorvoFen.LegacyRuntimeBase;
using NorvoFen.LegacyRuntimeBase.Model;

using Ralvenor.EnterpriseLibrary.Common.IO;


using Ralvenor.VoyagerLibrary.Data.Base;

using Ralvenor.VoyagerLibrary.Data;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Misc;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring;



namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles.FieldDefinitions
{
	public class WebStyleFieldDefinitionAnnotation : WebStyleFieldDefinitionMultiLineBase
	{
		//
		// methods
		//

		public WebStyleFieldDefinitionAnnotation(WebStyleBase style)
			: base(StyleFieldType.Annotation, style)
		{
			// Spell checking is switched off here and again at the end of LoadValues, so loading
			// cannot switch it back on.
			this.IncludeInSpellCheck = false;

			this.Name = NorvoFen.LegacyRuntimeBusinessLogic.Properties.Resources.Str_WebStyleFieldDefinitionAnnotation_Annotation;
		}

		/// <summary>
		/// If no "text" child exists, the current text is left unchanged rather than cleared.
		/// </summary>
		public override void LoadValues(XmlNode root)
		{
			base.LoadValues(root);

			{
				XmlNode nodeOrder = root.SelectSingleNode("text");
				if (nodeOrder != null)
				{
					text = nodeOrder.InnerText ?? string.Empty;

					// This conversion runs before the line-break normalization, so CRLF pairs
					// produced by it are also normalized.
					text = NorvoFen.LegacyRuntimeBase.Sys.ProducerStringHelper.ConvertLiteralsToEscapes(text);

					// make sure every line ends with \r\n
					text = text.Replace("\r\n", "\n");
					// The order matters: CRLF is collapsed first so it is not counted twice. For
					// example, "a\rb\r\nc" becomes "a\nb\nc" and then "a\r\nb\r\nc".
					text = text.Replace("\r", "\n");
					text = text.Replace("\n", "\r\n");
				}
			}

			// This runs after base.LoadValues, so whatever the base loader set for spell checking
			// is overridden.
			this.IncludeInSpellCheck = false;
		}

		public override void StoreValues(XmlElement root)
		{
			base.StoreValues(root);

			{
				XmlElement root2 = root.OwnerDocument.CreateElement("text");
				// Line breaks are written as they stand; only the escape conversion is reversed.
				root2.InnerText = NorvoFen.LegacyRuntimeBase.Sys.ProducerStringHelper.ConvertEscapesToLiterals(text);
				root.AppendChild(root2);
			}
		}

		public override string FormatString(object fieldValue, StoreInformation storeInformation)
		{
			// The storeInformation argument is ignored. The name is always resolved against
			// WebProject.NonWidgetsWebProject.
			return WebHelper.GetUserReadableObjectName(ConvertHelper.ToString(fieldValue), WebProject.NonWidgetsWebProject);
		}

		//
		// properties
		//

		private string text = null;
		public string Text
		{
			get
			{
				return text;
			}

			set
			{
				text = value;
			}
		}

		/// <summary>
		/// This is not an override and always returns true.
		/// </summary>
		public bool HasListValues
		{
			get
			{
				return true;
			}
		}

		public override string ListValues
		{
			get
			{
				return text;
			}

			set
			{
				text = value;
			}
		}

		public override bool IsHtmlFieldType
		{
			get
			{
				return false;
			}
		}

		public override bool HasLabel
		{
			get
			{
				return false;
			}
		}

		public override bool IsForGuiOnly
		{
			get
			{
				return true;
			}
		}
	}
}
