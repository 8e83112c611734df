/*
 * Defines a drop-down list style field with a list of string values, a can-edit flag and a height.
 * The values are stored as "values/value" child elements, and the flag and height as attributes.
 * ListValues exposes the same list as newline-separated text and rebuilds it from such text,
 * folding blank lines together.
 */
using System;
using System.Collections.Generic;

using System.Xml;

using System.Data.Common;
using System.Windows.Forms;
using System.Xml.XPath;

using NorvoFen.RuntimeBusinessLogic.Code.Runtime;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Collections;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Items;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Dependencies;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Styles;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.SyntaxModel;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Templates;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.HTML;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.Dependencies;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.Versioning;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.RuntimeConfig;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Scripting;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Resources;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.MediaObjects;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Syniverse;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.BusinessLogics;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Files;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Collections.Mount;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Aspects;
using NorvoFen.RuntimeBusinessLogic.Helpers;

using Zeta.EnterpriseLibrary.Common;

using NorvoFen.RuntimeBase.Code;
using NorvoFen.RuntimeBase.Code.Model;

using NorvoFen.RuntimeBusinessLogic.Code.Gui.Designers.Items;
using Zeta.EnterpriseLibrary.Common.IO;

using Zeta.EnterpriseLibrary.Data.Common.Schema;

using Zeta.EnterpriseLibrary.Data.Base;

using Zeta.EnterpriseLibrary.Data;



namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.Styles.FieldDefinitions
{
	public class WebStyleFieldDefinitionList : WebStyleFieldDefinitionBase
	{
		//
		// methods
		//

		public WebStyleFieldDefinitionList(WebStyleBase style)
			: base(StyleFieldType.DropDownList, style)
		{
		}

		public override void LoadValues(XmlNode root)
		{
			base.LoadValues(root);

			// The flag and height are read before the values.
			XmlHelper.ReadAttribute(out _canEdit, root.Attributes["canedit"]);
			XmlHelper.ReadAttribute(out _height, root.Attributes["height"]);

			{
				XmlNodeList xmlNodeList = root.SelectNodes("values/value");
				// The list is cleared first, so reloading replaces the values instead of appending
				// to them.
				_values.Clear();
				if (xmlNodeList != null)
				{
					foreach (XmlNode xmlNode in xmlNodeList)
					{
						_values.Add(xmlNode.InnerText);
					}
				}
			}
		}

		public override void StoreValues(XmlElement root)
		{
			base.StoreValues(root);

			// The bool is written as "True" or "False". The double uses the current culture's
			// formatting.
			root.SetAttribute("canedit", _canEdit.ToString());
			root.SetAttribute("height", _height.ToString());
			{
				XmlElement root2 = root.OwnerDocument.CreateElement("values");
				root.AppendChild(root2);

				foreach (string s in _values)
				{
					XmlElement root3 = root.OwnerDocument.CreateElement("value");

					root3.InnerText = s;
					root2.AppendChild(root3);
				}
			}
		}

		/// <summary>
		/// The value is returned as plain text with no lookup.
		/// </summary>
		public override string FormatString(object fieldValue)
		{
			return ConvertHelper.ToString(fieldValue);
		}

		//
		// properties
		//

		private bool _canEdit = false;
		public bool CanEdit
		{
			get
			{
				return _canEdit;
			}
			set
			{
				_canEdit = value;
			}
		}

		/// <summary>
		/// Defaults to 10.0 until set or loaded.
		/// </summary>
		private double _height = 10.0;
		public override double Height
		{
			get
			{
				return _height;
			}
			set
			{
				_height = value;
			}
		}

		private List<string> _values = new List<string>();
		/// <summary>
		/// There is no setter, but the ListValues setter replaces the list, so a reference taken
		/// earlier stops reflecting the field.
		/// </summary>
		public List<string> Values
		{
			get
			{
				return _values;
			}
		}

		public override bool HasListValues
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
				if (_values == null)
					return null;
				// The join uses Environment.NewLine, which the setter below splits back apart.
				return String.Join(Environment.NewLine, _values.ToArray());
			}

			set
			{
				if (value == null)
				{
					// Null clears the values.
					_values = new List<string>();
					return;
				}

				string valuesText = value;
				valuesText = valuesText.Replace("\r\n", "\n");
				valuesText = valuesText.Replace("\r", "\n");
				// Two passes are needed because Replace does not overlap matches. Four newlines
				// become two and then one, but five become three and then two, which leaves one
				// empty entry.
				valuesText = valuesText.Replace("\n\n", "\n");
				valuesText = valuesText.Replace("\n\n", "\n");

				_values = new List<string>();
				// For example, "a\r\n\r\nb" becomes "a\n\nb", then "a\nb", then ["a","b"]. A
				// trailing newline still produces a final empty entry.
				foreach (string value2 in valuesText.Split('\n'))
				{
					_values.Add(value2);
				}
			}
		}

		public override bool IsHtmlFieldType
		{
			get
			{
				return false;
			}
		}
	}
}
