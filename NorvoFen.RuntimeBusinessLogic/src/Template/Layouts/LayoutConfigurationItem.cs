/*
 * One configurable item of a layout group, read from and written back to an item XML element. Load
 * reads its attributes and derives an ID when none is given. It collects name/value list entries,
 * resolves editor, value and converter types through the layout manager, and finally converts the
 * default value to the type named by the editor type. The two Translate methods map between an
 * entry's display name and its stored value.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Xml.XPath;
using System.Xml;
using System.Drawing.Design;
using System.Globalization;

namespace NorvoFen.RuntimeBusinessLogic.Template.Layouts
{
    using Ralvenor.EnterpriseLibrary.Common;
    using Ralvenor.EnterpriseLibrary.Common.Collections;
    using NorvoFen.RuntimeBusinessLogic.Properties;

    [DebuggerDisplay("Name = {_name}, unique ID = {_uniqueID}, type = {_type}")]
    public class LayoutConfigurationItem
    {
        private string _themeItemUniqueID;
        private Type _editorType;
        private Type _typeConverter;
        /// <summary>
        /// Name/value pairs from listEntries/entry. Load fills each side from the other when one is
        /// missing.
        /// </summary>
        private readonly List<Pair<string, string>> _listEntries = new List<Pair<string, string>>();
        private readonly LayoutConfigurationGroup _group;

        public LayoutConfigurationItem(LayoutConfigurationGroup group)
        {
            _group = group;
        }

        private string _uniqueID;

        private string _name;

        private string _editorTypeName;

        /// <summary>
        /// Only string input is translated, and only when there are list entries. A name match
        /// ignoring case returns that entry's value, and anything else comes back unchanged. With
        /// entry ("Left", "l"), "left" returns "l" and "Right" returns "Right".
        /// </summary>
        public object TranslateListEntryFromNameToValue(object name)
        {
            if (name is string && _listEntries.Count > 0)
            {
                string nameAsString = ConvertHelper.ToString(name);

                foreach (Pair<string, string> entry in _listEntries)
                    if (string.Compare(nameAsString, entry.Name, true) == 0)
                        return entry.Value;

                return name;
            }

            return name;
        }

        /// <summary>
        /// The reverse of TranslateListEntryFromNameToValue: a case-insensitive match on the value
        /// returns the entry's name, and anything else is returned as given.
        /// </summary>
        public object TranslateListEntryFromValueToName(object value)
        {
            if (value is string && _listEntries.Count > 0)
            {
                string valueAsString = ConvertHelper.ToString(value);

                foreach (Pair<string, string> entry in _listEntries)
                    if (string.Compare(valueAsString, entry.Value, true) == 0)
                        return entry.Name;

                return value;
            }

            return value;
        }

        public string GroupName
        {
            get
            {
                // Null when the item has no group.
                if (_group == null)
                    return null;

                return _group.Name;
            }
        }
        public string UniqueID
        {
            get { return _uniqueID; }
        }
        public string Name
        {
            get { return _name; }
        }
        public string Description
        {
            get;
            private set;
        }
        public string ThemeItemUniqueID
        {
            get { return _themeItemUniqueID; }

            internal set
            {
                _themeItemUniqueID = value;
            }
        }
        public string EditorTypeName
        {
            get { return _editorTypeName; }
        }
        public object DefaultValue
        {
            get;
            private set;
        }
        public string[] ListEntryNames
        {
            // A new array of entry names in list order is built on each call.
            get
            {
                var list = new List<string>();

                foreach (Pair<string, string> entry in _listEntries)
                    list.Add(entry.Name);

                return list.ToArray();
            }
        }
        public Type Type
        {
            get;
            private set;
        }
        public Type EditorType
        {
            get { return _editorType; }
        }
        public Type TypeConverter
        {
            get { return _typeConverter; }
        }

        /// <summary>
        /// The steps run in a fixed order: attributes, fallback ID, description, list entries, type
        /// resolution, then default value conversion. The fallback ID and type resolution reach
        /// through _group, so the item must have a group with a category.
        /// </summary>
        internal void Load(XmlNode itemNode)
        {
            XmlHelper.ReadAttribute(out _uniqueID, itemNode.Attributes["uniqueID"]);
            XmlHelper.ReadAttribute(out _name, itemNode.Attributes["name"]);
            XmlHelper.ReadAttribute(out _editorTypeName, itemNode.Attributes["editorType"]);
            XmlHelper.ReadAttribute(out _themeItemUniqueID, itemNode.Attributes["themeItemUniqueID"]);
            string defaultValue;
            XmlHelper.ReadAttribute(out defaultValue, itemNode.Attributes["defaultValue"]);
            // Kept as the raw attribute string here; CalculateDefaultValueType converts it at the
            // end of Load.
            DefaultValue = defaultValue;

            if (string.IsNullOrEmpty(_uniqueID))
            {
                // Without an explicit ID, one is derived from the hash of "category-group-name".
                // String hash codes are not guaranteed stable across runtimes or processes, so
                // such an ID may differ between runs. The hash is widened to long, so Math.Abs
                // cannot overflow on int.MinValue.
                _uniqueID = Math.Abs((long)string.Format("{0}-{1}-{2}",
                    _group.Category.Name, _group.Name, _name).GetHashCode()).ToString();
            }

            XmlNode descriptionNode = itemNode.SelectSingleNode("description");
            Description = descriptionNode == null ?
                null : descriptionNode.InnerText;

            XmlNodeList entryNodes = itemNode.SelectNodes("listEntries/entry");
            // Cleared before reading so a repeated Load replaces the entries.
            _listEntries.Clear();

            if (entryNodes != null)
                foreach (XmlNode entryNode in entryNodes)
                {
                    string entryName;
                    string entryValue;

                    XmlHelper.ReadAttribute(out entryName, entryNode.Attributes["name"]);
                    XmlHelper.ReadAttribute(out entryValue, entryNode.Attributes["value"]);

                    // An entry given only one attribute uses it for both sides, so value="3"
                    // becomes name "3" and value "3".
                    if (string.IsNullOrEmpty(entryName))
                        entryName = entryValue;
                    if (string.IsNullOrEmpty(entryValue))
                        entryValue = entryName;

                    _listEntries.Add(new Pair<string, string>(
                        entryName, entryValue));
                }

            CalculateTypes();
            CalculateDefaultValueType();
        }

        /// <summary>
        /// All five attributes are written even when their values are null. The description is
        /// trimmed and written only when not empty. A listEntries element is written only when
        /// there are entries, with each name and value trimmed.
        /// </summary>
        internal void Store(XmlElement itemNode)
        {
            XmlDocument document = itemNode.OwnerDocument;

            XmlAttribute newAttribute = document.CreateAttribute("uniqueID");
            newAttribute.InnerText = _uniqueID;
            itemNode.Attributes.Append(newAttribute);

            newAttribute = document.CreateAttribute("name");
            newAttribute.InnerText = _name;
            itemNode.Attributes.Append(newAttribute);

            newAttribute = document.CreateAttribute("editorType");
            newAttribute.InnerText = _editorTypeName;
            itemNode.Attributes.Append(newAttribute);

            newAttribute = document.CreateAttribute("themeItemUniqueID");
            newAttribute.InnerText = _themeItemUniqueID;
            itemNode.Attributes.Append(newAttribute);

            newAttribute = document.CreateAttribute("defaultValue");
            newAttribute.InnerText = ConvertHelper.ToString(DefaultValue);
            itemNode.Attributes.Append(newAttribute);

            if (!string.IsNullOrEmpty(Description))
            {
                var newChild = document.CreateElement("description");
                itemNode.AppendChild(newChild);
                newChild.InnerText = Description.Trim();
            }

            if (_listEntries.Count > 0)
            {
                XmlElement newChild = document.CreateElement("listEntries");
                itemNode.AppendChild(newChild);

                foreach (Pair<string, string> entry in _listEntries)
                {
                    XmlElement newGrandChild = document.CreateElement("entry");
                    newChild.AppendChild(newGrandChild);

                    newAttribute = document.CreateAttribute("name");
                    newAttribute.InnerText = entry.Name.Trim();
                    newGrandChild.Attributes.Append(newAttribute);

                    newAttribute = document.CreateAttribute("value");
                    newAttribute.InnerText = entry.Value.Trim();
                    newGrandChild.Attributes.Append(newAttribute);
                }
            }
        }

        /// <summary>
        /// Picks a conversion by the editor type name, ignoring case, using invariant culture. For
        /// example, editor type "System.Int32" with default "12" gives the integer 12. Names other
        /// than the boolean, double and int32 types keep the string as it was.
        /// </summary>
        private void CalculateDefaultValueType()
        {
            var defaultValue = DefaultValue;

            switch (_editorTypeName.ToLowerInvariant())
            {
                case "system.boolean":
                    defaultValue = ConvertHelper.ToBoolean(defaultValue, CultureInfo.InvariantCulture);
                    break;
                case "system.double":
                    defaultValue = ConvertHelper.ToDouble(defaultValue, CultureInfo.InvariantCulture);
                    break;
                case "system.int32":
                    defaultValue = ConvertHelper.ToInt32(defaultValue, CultureInfo.InvariantCulture);
                    break;
            }

            DefaultValue = defaultValue;
        }

        /// <summary>
        /// Passes the request to the host's layout manager, whose handlers fill the event args. The
        /// editor type, value type and converter are then copied from the args as they were left.
        /// </summary>
        private void CalculateTypes()
        {
            var args = new ResolveEditorTypeEventArgs(this);

            _group.Category.Layout.Host.LayoutManager.DoResolveEditorType(args);

            _editorType = args.EditorType;
            Type = args.Type;
            _typeConverter = args.TypeConverter;
        }
    }
}
