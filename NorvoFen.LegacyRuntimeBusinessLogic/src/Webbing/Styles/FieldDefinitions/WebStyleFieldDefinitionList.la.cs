/*
 * Defines a drop-down list field whose entries are kept as a list of raw strings. ListValues
 * converts between that list and newline-separated text. Values splits each entry at a pipe into a
 * value and label pair. LoadValues and StoreValues move the entries, an edit flag and a height to
 * and from XML, with the entries held in a values element that has one value child per entry.
 * FormatString returns the field value as text without looking it up in the entries.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Common.Collections;

using NorvoFen.CommonInterfaces;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles.FieldDefinitions.GridProvider;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles.FieldDefinitions
{
	public sealed class WebStyleFieldDefinitionList : WebStyleFieldDefinitionBase 
	{
		private bool _canEdit;
		/// <summary>
		/// Default height used until LoadValues reads the height attribute or InitialHeight is set.
		/// </summary>
		private double _height = 10;
		private List<string> _values = new List<string>();

		public WebStyleFieldDefinitionList(WebStyleBase style) : 
			base(StyleFieldType.DropDownList, style) 
		{
		}

		#region Properties
		public override bool IsCapableOfBeingResizedInY { get { return false; } }

		public override double InitialHeight
		{
			get
			{
				return this._height;
			}
			set
			{
				this._height = value;
			}
		}

		/// <summary>
		/// Each entry becomes a pair. "a | b" gives ("a", "b") after trimming, and "a|" gives ("a",
		/// "a"). An entry without a pipe, or one made only of pipes such as "|", is used untrimmed
		/// for both items. The order follows the stored entries.
		/// </summary>
		public IEnumerable<MyTuple<string, string>> Values
		{
			get
			{
				List<MyTuple<string, string>> result = new List<MyTuple<string, string>>();

				foreach (string s in this._values)
				{
					if (!string.IsNullOrEmpty(s) && s.Contains("|"))
					{
						string[] parts = s.Trim().Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);

						if (parts.Length > 1)
						{
							result.Add(new MyTuple<string, string>(parts[0].Trim(), parts[1].Trim()));
						}
						else if (parts.Length > 0)
						{
							result.Add(new MyTuple<string, string>(parts[0].Trim(), parts[0].Trim()));
						}
						else
						{
							result.Add(new MyTuple<string, string>(s, s));
						}
					}
					else
					{
						result.Add(new MyTuple<string, string>(s, s));
					}
				}

				return result.ToArray();
			}
		}
		
		public override string ListValues
		{
			get
			{
				if (this._values == null)
				{
					return null;
				}

				return string.Join(Environment.NewLine, this._values.ToArray());
			}
			set
			{
				if (value == null)
				{
					this._values = new List<string>();
					return;
				}

				// Line endings are normalised to \n and doubled newlines are collapsed, so
				// "a\r\n\r\nb" becomes "a\nb" and splits into the two entries "a" and "b".
				string temp = value;
				temp = temp.Replace("\r\n", "\n");
				temp = temp.Replace("\r", "\n");
				temp = temp.Replace("\n\n", "\n");
				temp = temp.Replace("\n\n", "\n");
				
				this._values = new List<string>();
				foreach (var s in temp.Split('\n'))
				{
					this._values.Add(s);
				}
			}
		}

		public override bool IsHtmlFieldType
		{
			get { return false; }
		}

		public override StyleFieldDefinitionPropertyGridProviderBase PropertyGridProvider
		{
			get { return new StyleFieldDefinitionListPropertyGridProvider(this); }
		}

		#endregion // Properties

		#region Methods
		public override void LoadValues(XmlNode root)
		{
			base.LoadValues(root);
			if (root.Attributes != null)
			{
				XmlHelper.ReadAttribute(CultureInfo.InvariantCulture, out this._canEdit, root.Attributes["canedit"]);
				XmlHelper.ReadAttribute(CultureInfo.InvariantCulture, out this._height, root.Attributes["height"]);
			}

			XmlNodeList reader = root.SelectNodes("values/value");
			// Clearing first keeps a repeated load from appending to the entries already held.
			this._values.Clear();

			if (reader != null)
			{
				foreach (XmlNode node in reader)
				{
					this._values.Add(node.InnerText);
				}
			}
		}

		public override void StoreValues(XmlElement root)
		{
			base.StoreValues(root);
			root.SetAttribute("canedit", this._canEdit.ToString(CultureInfo.InvariantCulture));
			root.SetAttribute("height", this._height.ToString(CultureInfo.InvariantCulture));

            if (root.OwnerDocument == null)
            {
                return;
            }

			// The values element and its value children match the values/value path that
			// LoadValues reads, so entries round-trip in the same order.
			XmlElement xmlValuesElement = root.OwnerDocument.CreateElement("values");
			root.AppendChild(xmlValuesElement);

			foreach (string s in this._values)
			{
                if (root.OwnerDocument == null)
                {
                    continue;
                }

				XmlElement newValueElem = root.OwnerDocument.CreateElement("value");
				newValueElem.InnerText = s;
				xmlValuesElement.AppendChild(newValueElem);
			}
		}

		public override string FormatString(object fieldValue, StoreInformation storeInformation)
		{
			return ConvertHelper.ToString(fieldValue);
		}
		#endregion Methods
	}
}
