/*
 * Each ThemeItem is one node in a tree of theme entries owned by a ThemeConfiguration. Load builds
 * the tree recursively from nested "item" XML elements and adds each child it creates to the
 * configuration's AllItems. An item links to its parent only by unique ID, and ParentItem and
 * ChildItems are looked up in AllItems on every access, so they rely on that collection being
 * filled. Store writes the same attributes back and recurses over the children. Items sort by load
 * position, then by unique ID.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Ralvenor.EnterpriseLibrary.Common;
using System.Xml;

namespace NorvoFen.RuntimeBusinessLogic.Template.Themes
{
    [DebuggerDisplay("Unique = {_uniqueID}, value = {_value}, calculated value = {CalculatedValue}, parent = {_parentUniqueID}")]
    public class ThemeItem : IComparable, IComparable<ThemeItem>
    {

        /// <summary>
        /// Result of GetParentPercentageInherit: one integer factor per component, plus the
        /// inheritance type and parent mode that go with them.
        /// </summary>
        public class ParentInheritInfo
        {
            public int[] Factors
            {
                get;
                internal set;
            }

            public ParentMode ParentMode
            {
                get;
                internal set;
            }

            public ParentInheritanceType InheritanceType
            {
                get;
                internal set;
            }
        }

        /// <summary>
        /// The configuration is kept for later lookups of the parent and children in its AllItems
        /// collection.
        /// </summary>
        public ThemeItem(ThemeConfiguration configuration)
        {
            _configuration = configuration;
        }

        private readonly ThemeConfiguration _configuration;

        private string _uniqueID;
        private string _value;
        /// <summary>
        /// Set only from the parent item's ID in Load, or copied in CopyFrom; null for a top-level
        /// item, which HasParent reports as having no parent.
        /// </summary>
        private string _parentUniqueID;
        /// <summary>
        /// Unparsed text of the parentInherit attribute; GetParentPercentageInherit parses it each
        /// time it is called.
        /// </summary>
        private string _rawParentInherit;
        private ParentInheritanceType _parentInheritanceType;

        private bool _isEndUserVisible;
        private string _publicName;
        private ThemeItemType _type;
        private int _orderPosition;
        private bool _isProtected;
        private ParentMode _parentMode;

        public string UniqueID
        {
            get { return _uniqueID; }
            internal set { _uniqueID = value; }
        }

        public bool HasParent
        {
            get { return !string.IsNullOrEmpty(_parentUniqueID); }
        }

        public string CalculatedValue
        {
            get
            {
                // Only Color items have a calculated value; any other type throws. Load falls back
                // to Color for undefined type numbers.
                switch (_type)
                {
                    case ThemeItemType.Color:
                        return ThemeColorSuggestor.CalculateValue(this);

                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        public string ParentUniqueID
        {
            get { return _parentUniqueID; }
        }

        public bool IsProtected
        {
            get { return _isProtected; }
            set { _isProtected = value; }
        }

        public ThemeItem[] ChildItems
        {
            // Recomputed on every access from the whole AllItems collection; nothing is cached.
            get { return ThemeColorSuggestor.GetChildItems(this, _configuration.AllItems); }
        }

        public ThemeItem ParentItem
        {
            // For a top-level item this lookup is done with a null ID.
            get { return _configuration.AllItems.GetByUniqueID(_parentUniqueID); }
        }

        /// <summary>
        /// Without a raw string the factors are 100, 0, 0, then 100 for each index from 3 to count
        /// - 1; for example, count 5 gives [100,0,0,100,100]. The array never has fewer than three
        /// entries. In this branch ParentMode is not set, so it keeps the enum's default value.
        /// </summary>
        public ParentInheritInfo GetParentPercentageInherit(int count)
        {
            if (string.IsNullOrEmpty(_rawParentInherit))
            {
                var result = new List<int>();
                result.Add(100);
                result.Add(0);
                result.Add(0);
                for (var x = 3; x < count; x++)
                {
                    result.Add(100);
                }

                return new ParentInheritInfo
                {
                    Factors = result.ToArray(),
                    InheritanceType = ParentInheritanceType.HSL
                };
            }

            var tmp = new List<int>();
            // Semicolons, commas and spaces all separate entries, and empty entries are dropped;
            // for example, "50; 20" gives [50,20].
            var strings = _rawParentInherit.Split(new[] {';', ',', ' '}, StringSplitOptions.RemoveEmptyEntries);
            foreach (var s in strings)
            {
                tmp.Add(ConvertHelper.ToInt32(s.Trim()));
            }

            // Pads by repeating the last parsed factor, so "50; 20" with count 4 becomes
            // [50,20,20,20]. More entries than count are all kept. The padding reads the last
            // entry, so it needs at least one parsed entry whenever count is above zero.
            while (tmp.Count < count)
            {
                tmp.Add(tmp[tmp.Count - 1]);
            }

            return new ParentInheritInfo
            {
                Factors = tmp.ToArray(),
                InheritanceType = ParentInheritanceType,
                ParentMode = ParentMode
            };
        }

        public string RawParentInherit
        {
            get { return _rawParentInherit; }
            internal set { _rawParentInherit = value; }
        }

        public ParentInheritanceType ParentInheritanceType
        {
            get { return _parentInheritanceType; }
            internal set { _parentInheritanceType = value; }
        }

        public ParentMode ParentMode
        {
            get { return _parentMode; }
            internal set { _parentMode = value; }
        }

        public string Value
        {
            get { return _value; }
            set { _value = value; }
        }

        public ThemeItemType Type
        {
            get { return _type; }
            internal set { _type = value; }
        }

        public int OrderPosition
        {
            get { return _orderPosition; }
            internal set { _orderPosition = value; }
        }

        public bool IsEndUserVisible
        {
            get { return _isEndUserVisible; }
            set { _isEndUserVisible = value; }
        }

        public string PublicName
        {
            get { return _publicName; }
            set { _publicName = value; }
        }

        public int CompareTo(object obj)
        {
            // A non-ThemeItem argument fails the cast with InvalidCastException.
            return CompareTo((ThemeItem) obj);
        }

        public int CompareTo(ThemeItem other)
        {
            // Orders by OrderPosition first. Equal positions, which Load can produce, fall back to
            // a culture-sensitive comparison of UniqueID.
            var result = _orderPosition.CompareTo(other._orderPosition);
            if (result == 0)
            {
                return string.Compare(UniqueID, other.UniqueID);
            }

            return result;
        }

        /// <summary>
        /// The third argument of the two flag reads depends on whether there is a parent: a
        /// top-level item defaults to visible and unprotected, a child to hidden and protected.
        /// runningIndex is shared across the whole recursive load.
        /// </summary>
        internal void Load(ThemeItem parentItem, XmlNode itemNode, ref int runningIndex)
        {
            XmlHelper.ReadAttribute(out _uniqueID, itemNode.Attributes["uniqueID"]);
            XmlHelper.ReadAttribute(out _rawParentInherit, itemNode.Attributes["parentInherit"]);
            XmlHelper.ReadAttribute(out _isEndUserVisible, itemNode.Attributes["isEndUserVisible"], parentItem == null);
            XmlHelper.ReadAttribute(out _publicName, itemNode.Attributes["publicName"]);
            XmlHelper.ReadAttribute(out _isProtected, itemNode.Attributes["defaultProtected"], parentItem != null);
            XmlHelper.ReadAttribute(out _value, itemNode.Attributes["value"]);
            int readType;
            XmlHelper.ReadAttribute(out readType, itemNode.Attributes["type"]);
            _type = Enum.IsDefined(typeof (ThemeItemType), readType)
                ? (ThemeItemType) readType
                : ThemeItemType.Color;

            string parentInheritanceString;
            XmlHelper.ReadAttribute(out parentInheritanceString, itemNode.Attributes["parentInheritanceType"]);
            // Missing text gives HSL. Text whose upper-case form is an enum member name is parsed
            // ignoring case, so "hsl" gives HSL. Any other text, including a number such as "1",
            // gives RGB.
            _parentInheritanceType = string.IsNullOrEmpty(parentInheritanceString)
                ? ParentInheritanceType.HSL
                : (!string.IsNullOrEmpty(parentInheritanceString) &&
                   Enum.IsDefined(typeof (ParentInheritanceType), parentInheritanceString.ToUpper()))
                    ? (ParentInheritanceType) Enum.Parse(typeof (ParentInheritanceType), parentInheritanceString, true)
                    : ParentInheritanceType.RGB;

            string parentModeString;
            XmlHelper.ReadAttribute(out parentModeString, itemNode.Attributes["parentMode"]);
            // Same parsing as above, except that missing and unrecognised text both give
            // PERCENTAGE.
            _parentMode = string.IsNullOrEmpty(parentModeString)
                ? ParentMode.PERCENTAGE
                : (!string.IsNullOrEmpty(parentModeString) &&
                   Enum.IsDefined(typeof (ParentMode), parentModeString.ToUpper()))
                    ? (ParentMode) Enum.Parse(typeof (ParentMode), parentModeString, true)
                    : ParentMode.PERCENTAGE;

            // The item takes the current index, and its first child then loads with the same
            // index. Starting from 0 with two leaf children, the item and its first child both get
            // 0, the second child gets 1, and runningIndex ends at 2.
            OrderPosition = runningIndex;

            // _uniqueID of this item was read above, before any child is loaded, so children
            // always see their parent's ID.
            _parentUniqueID = parentItem == null ? null : parentItem._uniqueID;

            var childNodeList = itemNode.SelectNodes("item");
            if (childNodeList != null)
            {
                foreach (XmlNode childNode in childNodeList)
                {
                    var childItem = new ThemeItem(_configuration);
                    childItem.Load(this, childNode, ref runningIndex);

                    // A child is added only after its own subtree has loaded, so descendants enter
                    // AllItems before their ancestors.
                    _configuration.AllItems.Add(childItem);

                    runningIndex++;
                }
            }
        }

        public void Store(XmlElement itemElement)
        {
            var doc = itemElement.OwnerDocument;

            var attr = doc.CreateAttribute("uniqueID");
            attr.Value = _uniqueID;
            itemElement.Attributes.Append(attr);

            attr = doc.CreateAttribute("defaultProtected");
            // Written in lower case, while isEndUserVisible below uses bool.ToString's capitalised
            // form.
            attr.Value = _isProtected.ToString().ToLowerInvariant();
            itemElement.Attributes.Append(attr);

            attr = doc.CreateAttribute("parentInherit");
            attr.Value = _rawParentInherit;
            itemElement.Attributes.Append(attr);

            attr = doc.CreateAttribute("parentMode");
            attr.Value = _parentMode.ToString();
            itemElement.Attributes.Append(attr);

            attr = doc.CreateAttribute("parentInheritanceType");
            attr.Value = _parentInheritanceType.ToString();
            itemElement.Attributes.Append(attr);

            // The visibility attribute is written only when it differs from Load's default: a
            // hidden top-level item or a visible child. This check uses the ParentItem lookup
            // rather than the stored parent ID.
            if (ParentItem == null && !_isEndUserVisible ||
                ParentItem != null && _isEndUserVisible)
            {
                attr = doc.CreateAttribute("isEndUserVisible");
                attr.Value = _isEndUserVisible.ToString();
                itemElement.Attributes.Append(attr);
            }

            attr = doc.CreateAttribute("publicName");
            attr.Value = _publicName;
            itemElement.Attributes.Append(attr);

            attr = doc.CreateAttribute("value");
            attr.Value = _value;
            itemElement.Attributes.Append(attr);

            attr = doc.CreateAttribute("type");
            // Stored as its integer value to match the integer read in Load.
            attr.Value = ((int) _type).ToString();
            itemElement.Attributes.Append(attr);

            foreach (var childItem in ChildItems)
            {
                var childItemNode = doc.CreateElement("item");
                // The child element is attached before Store fills in its attributes and its own
                // children.
                itemElement.AppendChild(childItemNode);
                childItem.Store(childItemNode);
            }
        }

        public ThemeItem Clone(ThemeConfiguration newParent)
        {
            // Children are not cloned. The new item keeps the old parent ID, so ParentItem and
            // ChildItems resolve against newParent's AllItems.
            var newItem = new ThemeItem(newParent);
            newItem.CopyFrom(this);
            return newItem;
        }

        private void CopyFrom(ThemeItem source)
        {
            // Copies every field except the configuration, which the constructor has already set.
            _uniqueID = source._uniqueID;
            _value = source._value;
            _parentUniqueID = source._parentUniqueID;
            _isProtected = source._isProtected;
            _rawParentInherit = source._rawParentInherit;
            _parentInheritanceType = source._parentInheritanceType;
            _isEndUserVisible = source._isEndUserVisible;
            _publicName = source._publicName;
            _type = source._type;
            _orderPosition = source._orderPosition;
            _parentMode = source._parentMode;
        }
    }
}
