/*
 * Describes a drop-down list field in a web style and keeps its options as raw text lines.
 * ListValues exchanges those lines as one newline-separated text. Values splits each line at a
 * pipe into a pair of strings. LoadValues and StoreValues persist the options as values/value
 * child elements, next to the canedit and height attributes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using NorvoFen.RuntimeBusinessLogic.Webbing.Styles.FieldDefinitions.GridProvider;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Common.Collections;
using System.Linq;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Styles.FieldDefinitions.Helper;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Styles.FieldDefinitions
{
	///<summary>
	///Defines a dropdownlist field.
	///</summary>
	public sealed class WebStyleFieldDefinitionList : WebStyleFieldDefinitionBase
	{
		private bool _canEdit;
		/// <summary>
		/// Raw option lines, each either plain text or two parts joined by a pipe; ListValues and
		/// LoadValues replace or refill it, and Values derives pairs from it.
		/// </summary>
		private List<String> _values = new List<string>();
		private double _height = 10;

		///<summary>
		///Creates a new field definition.
		///</summary>
		public WebStyleFieldDefinitionList(WebStyleBase style)
			: base(StyleFieldType.DropDownList, style)
		{
		}

		/// <summary>
		/// Gets whether this element can be resized as the user wants to reconfigure a page. Never for this element type.
		/// </summary>
		public override bool IsCapableOfBeingResizedInY
		{
			get { return false; }
		}

		/// <summary>
		/// Gets or sets the initial height.
		/// </summary>
		public override double InitialHeight
		{
			get { return _height; }
			set { _height = value; }
		}


		public IEnumerable<MyTuple<string, string>> Values
		{
			get
			{
				List<MyTuple<string, string>> vals = new List<MyTuple<string, string>>();
				foreach (string vv in _values)
				{
					// Builds a new array on each call, one pair per line: " red | Red " gives
					// (red, Red); "red|" gives (red, red) because empty parts are dropped; a lone
					// "|" or a line without a pipe is used unchanged for both; parts after the
					// second are ignored.
					if (!String.IsNullOrEmpty(vv) && vv.Contains("|"))
					{
						string[] splitted = vv.Trim().Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);
						if (splitted.Length > 1)
						{
							vals.Add(new MyTuple<string, string>(splitted[0].Trim(), splitted[1].Trim()));
						}
						else if (splitted.Length > 0)
						{
							vals.Add(new MyTuple<string, string>(splitted[0].Trim(), splitted[0].Trim()));
						}
						else
						{
							vals.Add(new MyTuple<string, string>(vv, vv));
						}
					}
					else
					{
						vals.Add(new MyTuple<string, string>(vv, vv));
					}
				}
				return vals.ToArray();
			}
		}


		public override string ListValues
		{
			get
			{
				if (_values == null)
				{
					return null;
				}
				return String.Join(Environment.NewLine, _values.ToArray());
			}
			set
			{
				// A null value leaves an empty list rather than null, so the getter then returns
				// an empty string.
				if (value == null)
				{
					_values = new List<string>();
					return;
				}

				String thevalues = value;
				// \r\n and lone \r become \n so all line endings split alike. Each Replace of
				// doubled breaks works on non-overlapping pairs, so a run of three or four breaks
				// ends as one. A leading or trailing break still yields an empty entry.
				thevalues = thevalues.Replace("\r\n", "\n");
				thevalues = thevalues.Replace("\r", "\n");
				thevalues = thevalues.Replace("\n\n", "\n");
				thevalues = thevalues.Replace("\n\n", "\n");
				_values = new List<string>();
				foreach (string s in thevalues.Split('\n'))
				{
					_values.Add(s);
				}
			}
		}

		/// <summary>
		/// Gets whether this field type holds HTML.
		/// </summary>
		public override bool IsHtmlFieldType
		{
			get { return false; }
		}

		/// <summary>
		/// A provider for a property grid.
		/// </summary>
		public override StyleFieldDefinitionPropertyGridProviderBase PropertyGridProvider
		{
			get
			{
				return new StyleFieldDefinitionListPropertyGridProvider(this);
			}
		}

		public override void LoadValues(XmlNode root)
		{
			base.LoadValues(root);

			if (root.Attributes != null)
			{
				XmlHelper.ReadAttribute(CultureInfo.InvariantCulture, out _canEdit, root.Attributes["canedit"]);
				XmlHelper.ReadAttribute(CultureInfo.InvariantCulture, out _height, root.Attributes["height"]);
			}

			// Options come from values/value children, the layout StoreValues writes. The list is
			// cleared first so a reload replaces the options instead of appending to them.
			var nl = root.SelectNodes("values/value");
			_values.Clear();

			if (nl != null)
				foreach (XmlNode node in nl)
				{
					_values.Add(node.InnerText);
				}
		}

		public override void StoreValues(XmlElement root)
		{
			base.StoreValues(root);

			root.SetAttribute("canedit", _canEdit.ToString(CultureInfo.InvariantCulture));
			root.SetAttribute("height", _height.ToString(CultureInfo.InvariantCulture));

			// Without an owner document no child element can be created, so only the attributes
			// are stored and the options are not written.
			if (root.OwnerDocument != null)
			{
				var elem = root.OwnerDocument.CreateElement("values");
				root.AppendChild(elem);

				foreach (string value in _values)
				{
					if (root.OwnerDocument != null)
					{
						var elem2 = root.OwnerDocument.CreateElement("value");
						elem2.InnerText = value;
						elem.AppendChild(elem2);
					}
				}
			}
		}


		/// <summary>
		/// Formats the string for a publishing project.
		/// </summary>
		public override string FormatString(object fieldValue, StoreInformation storeInformation)
		{
			// The stored value is returned as text and is not mapped to the second part of its
			// pair in Values.
			return ConvertHelper.ToString(fieldValue);
		}

	}

}
