// Missing class of this part (the shape Template.Layouts.Configuration calls), as the legacy business logic (020) holds it.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml;
using System.Globalization;
using System.ComponentModel;
using Ralvenor.EnterpriseLibrary.Common;
using Ralvenor.EnterpriseLibrary.Common.Collections;
using NorvoFen.RuntimeBusinessLogic.AppHost;

namespace NorvoFen.RuntimeBusinessLogic.Template.Layouts.Configuration {
	[DebuggerDisplay("Name = {_name}, unique ID = {_uniqueID}, type = {_type}")]
	public class LayoutConfigurationItem {
		private readonly Layout _layout;
		private readonly LayoutConfigurationGroup _group;
		private string _formula;
		private string _themeItemUniqueID;
		private string _linkToUniqueID;
		private string _uniqueID;
		private string _name;
		private string _description;
		private string _editorTypeName;
		private object _defaultValue;
		private Type _type;
		private Type _editorType;
		private Type _typeConverter;
		private readonly List<Pair<string, string>> _listEntries = new List<Pair<string, string>>();
		private XmlAttributeCollection _attributes;

		public LayoutConfigurationItem(Layout layout, LayoutConfigurationGroup group) {
			this._layout = layout;
			this._group = group;
		}

		public object TranslateListEntryFromNameToValue(object name) {
			// Only strings are mapped, and only when list entries exist; any other input is
			// returned unchanged.
			if ((name is string) && (this._listEntries.Count > 0)) {
				string nameAsString = ConvertHelper.ToString(name);
				foreach (Pair<string, string> entry in this._listEntries) {
					// The lookup ignores case, and the first matching entry wins when names
					// repeat; an unknown name is passed through as is.
					if (String.Compare(nameAsString, entry.Name, true) == 0) {
						return entry.Value;
					}
				}
				return name;
			} else {
				return name;
			}
		}

		public object TranslateListEntryFromValueToName(object value) {
			if ((value is string) && (this._listEntries.Count > 0)) {
				string valueAsString = ConvertHelper.ToString(value);
				foreach (Pair<string, string> entry in this._listEntries) {
					// Mirror of the name lookup: ignores case, first match wins, an unmatched
					// value comes back unchanged.
					if (String.Compare(valueAsString, entry.Value, true) == 0) {
						return entry.Name;
					}
				}
				return value;
			} else {
				return value;
			}
		}


		public LayoutConfigurationGroup Group { get { return this._group; } }
		public string GroupName { get { return (this._group == null) ? null : this._group.Name; } }
		public string UniqueID { get { return this._uniqueID; } }
		public string Name { get { return this._name; } }
		public string Description { get { return this._description; } }
		public string EditorTypeName { get { return this._editorTypeName; } }
		public object DefaultValue { get { return this._defaultValue; } }
		/// <summary>
		/// Returns a copy, so callers cannot change the stored entries through it.
		/// </summary>
		public Pair<string, string>[] ListEntries { get { return this._listEntries.ToArray(); } }
		public string[] ListEntryNames {
			get {
				List<string> oList = new List<string>();
				foreach (Pair<string, string> entry in this._listEntries) {
					oList.Add(entry.Name);
				}
				return oList.ToArray();
			}
		}
		public string[] ListEntryValues {
			get {
				List<string> oList = new List<string>();
				foreach (Pair<string, string> entry in this._listEntries) {
					oList.Add(entry.Value);
				}
				return oList.ToArray();
			}
		}

		public string Formula { get { return this._formula ?? string.Empty; } }
		/// <summary>
		/// The theme item (colour) whose value this item takes when a theme is applied; null when none.
		/// </summary>
		public string ThemeItemUniqueID { get { return this._themeItemUniqueID; } set { this._themeItemUniqueID = value; } }
		public LayoutElementVisibility Visibility { get; private set; }
		public string LogicalGroup { get; private set; }
		public bool HasParent { get; private set; }

		/// <summary>
		/// The item itself, or, for an item that links to another, a clone of the linked item with this item's name and group.
		/// </summary>
		public LayoutConfigurationItem EffectiveItem {
			get {
				if (string.IsNullOrEmpty(this._linkToUniqueID)) return this;

				var targetItem = this._layout.Configuration.GetItemByUniqueID(this._linkToUniqueID, false);
				if (targetItem != null) {
					targetItem = (LayoutConfigurationItem)targetItem.MemberwiseClone();
					if (!string.IsNullOrEmpty(this._name)) targetItem._name = this._name;
					targetItem = new LayoutConfigurationItem(targetItem, this._group);
				}
				return targetItem;
			}
		}

		private LayoutConfigurationItem(LayoutConfigurationItem source, LayoutConfigurationGroup group) : this(source._layout, group) {
			this._uniqueID = source._uniqueID;
			this._name = source._name;
			this._description = source._description;
			this._editorTypeName = source._editorTypeName;
			this._defaultValue = source._defaultValue;
			this._type = source._type;
			this._editorType = source._editorType;
			this._typeConverter = source._typeConverter;
			this._listEntries.AddRange(source._listEntries);
			this._formula = source._formula;
			this.Visibility = source.Visibility;
			this.LogicalGroup = source.LogicalGroup;
			this.HasParent = source.HasParent;
		}

		public Type Type { get { return this._type; } }
		public Type EditorType { get { return this._editorType; } }
		public Type TypeConverter { get { return this._typeConverter; } }

		/// <summary>The value of the item node's attribute of that name (the logo item's "widthUniqueID", …); null without one.</summary>
		public string GetAttributeByName(string name) { return this._attributes?[name]?.Value; }

		internal void Load(XmlNode itemNode, string logicalGroup, bool hasParent) {
			this.HasParent = hasParent;
			this._attributes = itemNode.Attributes;
			XmlHelper.ReadAttribute(out this._linkToUniqueID, itemNode.Attributes["linkToUniqueID"]);
			XmlHelper.ReadAttribute(out this._uniqueID, itemNode.Attributes["uniqueID"]);
			XmlHelper.ReadAttribute(out this._name, itemNode.Attributes["name"]);
			XmlHelper.ReadAttribute(out this._formula, itemNode.Attributes["formula"]);
			XmlHelper.ReadAttribute(out this._themeItemUniqueID, itemNode.Attributes["themeItemUniqueID"]);
			string visibility;
			XmlHelper.ReadAttribute(out visibility, itemNode.Attributes["visibility"]);
			this.Visibility = string.IsNullOrEmpty(visibility) ? this._group.Visibility : (LayoutElementVisibility)Enum.Parse(typeof(LayoutElementVisibility), visibility, true);
			if (!string.IsNullOrEmpty(this._linkToUniqueID)) {
				this._uniqueID = string.Format("linkTo.{0}.{1:N}", this._linkToUniqueID, Guid.NewGuid());
				this.LogicalGroup = string.IsNullOrEmpty(logicalGroup) ? this._uniqueID : logicalGroup;
				return;
			}
			XmlHelper.ReadAttribute(out this._editorTypeName, itemNode.Attributes["editorType"]);

			string defaultValueString;
			XmlHelper.ReadAttribute(out defaultValueString, itemNode.Attributes["defaultValue"]);
			// Kept as the raw string here; CalculateDefaultValueType converts it later, once the
			// editor type name is known.
			this._defaultValue = defaultValueString;

			// With no uniqueID a fallback is built from the hash of the category, group and item
			// names; it needs _group, and string hashes can differ between runtimes and can
			// collide.
			if (String.IsNullOrEmpty(this._uniqueID)) {
				this._uniqueID = Math.Abs((long)String.Format("{0}-{1}-{2}", this._group.Category.Name, this._group.Name, this._name).GetHashCode()).ToString();
			}

			this.LogicalGroup = string.IsNullOrEmpty(logicalGroup) ? this._uniqueID : logicalGroup;

			XmlNode descNode = itemNode.SelectSingleNode("description");
			if (descNode == null) {
				this._description = null;
			} else {
				this._description = descNode.InnerText;
			}

			XmlNodeList entryNodes = itemNode.SelectNodes("listEntries/entry");
			// Cleared first, so loading the same item again replaces the entries and does not add
			// to them.
			this._listEntries.Clear();
			if (entryNodes != null) {
				string name, value;
				foreach (XmlNode entryNode in entryNodes) {
					XmlHelper.ReadAttribute(out name, entryNode.Attributes["name"]);
					XmlHelper.ReadAttribute(out value, entryNode.Attributes["value"]);

					// A missing name or value takes the other one, so an entry with only one of
					// them maps to itself.
					if (String.IsNullOrEmpty(name)) {
						name = value;
					}
					if (String.IsNullOrEmpty(value)) {
						value = name;
					}

					this._listEntries.Add(new Pair<string, string>(name, value));
				}
			}


			// Types are resolved before the default value is converted; this order must stay the
			// same.
			this.CalculateTypes();
			this.CalculateDefaultValueType();
		}

		internal void Store(XmlElement itemNode) {
			var document = itemNode.OwnerDocument;
			Action<string, string> add = (name, value) => {
				if (string.IsNullOrEmpty(value)) return;
				var attribute = document.CreateAttribute(name);
				attribute.Value = value;
				itemNode.Attributes.Append(attribute);
			};

			add("name", this._name);
			add("themeItemUniqueID", this._themeItemUniqueID);
			if (!string.IsNullOrEmpty(this._linkToUniqueID)) {
				add("linkToUniqueID", this._linkToUniqueID);
				return;
			}
			add("uniqueID", this._uniqueID);
			add("editorType", this._editorTypeName);
			if (this.Visibility != this._group.Visibility) add("visibility", this.Visibility.ToString());
			add("formula", this._formula);
			if (this._defaultValue != null) add("defaultValue", Convert.ToString(this._defaultValue, CultureInfo.InvariantCulture));

			if (!string.IsNullOrEmpty(this._description)) {
				var descNode = document.CreateElement("description");
				descNode.InnerText = this._description;
				itemNode.AppendChild(descNode);
			}
			if (this._listEntries.Count > 0) {
				var entriesNode = document.CreateElement("listEntries");
				itemNode.AppendChild(entriesNode);
				foreach (Pair<string, string> entry in this._listEntries) {
					var entryNode = document.CreateElement("entry");
					entryNode.SetAttribute("name", entry.Name);
					entryNode.SetAttribute("value", entry.Value);
					entriesNode.AppendChild(entryNode);
				}
			}
		}

		private void CalculateDefaultValueType() {
			var defaultValue = this._defaultValue;

			// Throws if the editorType attribute was missing; names other than these three leave
			// the default as a string.
			switch (this._editorTypeName.ToLowerInvariant()) {
				case "system.boolean":
					defaultValue = ConvertHelper.ToBoolean(defaultValue, CultureInfo.InvariantCulture);
					break;
				case "system.int32":
					defaultValue = ConvertHelper.ToInt32(defaultValue, CultureInfo.InvariantCulture);
					break;
				case "system.double":
					defaultValue = ConvertHelper.ToDouble(defaultValue, CultureInfo.InvariantCulture);
					break;
			}

			this._defaultValue = defaultValue;
		}

		public static event EventHandler<ResolveEditorTypeEventArgs> ResolveEditorType;

		private void CalculateTypes() {
			var resolveArgs = new ResolveEditorTypeEventArgs(this);
			// The application that shows the editors answers; without one the types stay unset.
			var handler = ResolveEditorType;
			if (handler != null) handler(this, resolveArgs);

			this._editorType = resolveArgs.EditorType;
			this._type = resolveArgs.Type;
			this._typeConverter = resolveArgs.TypeConverter;
		}
	}
}
