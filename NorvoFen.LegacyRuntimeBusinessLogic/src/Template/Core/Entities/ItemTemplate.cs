/*
 * Holds one item template read from XML: its name, type, article style, required page file type,
 * description, and the markup for the item text and for an empty item. Unlike the grid and tag
 * templates, most fields have setters, and Clone makes a separate copy through CopyFrom, which
 * also carries over the base-class state. Ordering uses name then type, while equality uses name
 * and description. So two templates with the same name and type but different descriptions compare
 * as 0 yet are not equal.
 */
using System;
using System.Diagnostics;
using System.Xml;
using NorvoFen.CommonInterfaces;
using NorvoFen.LegacyRuntimeBase.Model;
using NorvoFen.LegacyRuntimeBase.Sys;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Articles;


namespace NorvoFen.LegacyRuntimeBusinessLogic.Template.Core.Entities
{
    [DebuggerDisplay("Name = {_name}, type = {_type}, article style name = {_articleStyleName}")]
    public sealed class ItemTemplate : TemplateObjectBase,
                                       IComparable, IEquatable<ItemTemplate>, IComparable<ItemTemplate>
    {
        /// <summary>
        /// Starts as WebArticleStyle.None, but Load overwrites it from the required "articlestyle"
        /// element.
        /// </summary>
        private string _articleStyleName = WebArticleStyle.None;
        private string _description;
        private string _emptyItemCode;

        private string _name;
        private string _requiredPageFileType;
        private string _textCode;
        private ItemTemplateType _type;

        public ItemTemplate(TemplateProject templateProject) : base(templateProject)
        {
        }

        #region Public Properties

        /// <summary>
        /// Empty means there is no name, whatever the other fields hold.
        /// </summary>
        public override bool IsEmpty
        {
            get { return string.IsNullOrEmpty(_name); }
        }

        #endregion Public Properties

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public ItemTemplateType Type
        {
            get { return _type; }
            set { _type = value; }
        }

        public string ArticleStyleName
        {
            get { return _articleStyleName; }
            set { _articleStyleName = value; }
        }

        public string TextCode
        {
            get { return _textCode; }
            set { _textCode = value; }
        }

        /// <summary>
        /// Read-only; only Load and CopyFrom assign it.
        /// </summary>
        public string RequiredPageFileType
        {
            get { return _requiredPageFileType; }
        }

        public string EmptyItemCode
        {
            get { return _emptyItemCode; }
            set { _emptyItemCode = value; }
        }

        #region IComparable Members

        public int CompareTo(object other)
        {
            return CompareTo(other as ItemTemplate);
        }

        #endregion IComparable Members

        #region IComparable<ItemTemplate> Members

        /// <summary>
        /// Same order as the other templates: name first, with type only as a tie-breaker; a null
        /// other sorts after this instance with -1.
        /// </summary>
        public int CompareTo(ItemTemplate other)
        {
            if (other == null)
            {
                return -1;
            }

            int a = 0;

            CheckCompareTo(ref a, _name, other._name);
            CheckCompareTo(ref a, _type, other._type);

            return a;
        }

        #endregion IComparable<ItemTemplate> Members

        #region IEquatable<ItemTemplate> Members

        /// <summary>
        /// Compares name and description, not type, so two items of different type can be equal.
        /// </summary>
        public bool Equals(ItemTemplate other)
        {
            if (other == null)
            {
                return false;
            }

            return string.Equals(_name, other._name) && string.Equals(_description, other._description);
        }

        #endregion IEquatable<ItemTemplate> Members

        #region Public Methods and Functions

        public override void Load(XmlNode node)
        {
            base.Load(node);

            // Name, required page file type, article style and type are required; description,
            // text and empty markup are optional.
            NorvoFenXmlHelper.ReadNode(out _name, node, "name", NorvoFenXmlHelper.ReadType.Required);
            NorvoFenXmlHelper.ReadNode(out _requiredPageFileType, node, "requiredPageFileType", NorvoFenXmlHelper.ReadType.Required);
            NorvoFenXmlHelper.ReadNode(out _articleStyleName, node, "articlestyle", NorvoFenXmlHelper.ReadType.Required);
            NorvoFenXmlHelper.ReadNode(out _description, node, "description", NorvoFenXmlHelper.ReadType.Optional);
            NorvoFenXmlHelper.ReadNode(out _textCode, node, "text", NorvoFenXmlHelper.ReadType.Optional);
            NorvoFenXmlHelper.ReadNode(out _emptyItemCode, node, "empty", NorvoFenXmlHelper.ReadType.Optional);

            string t;

            NorvoFenXmlHelper.ReadNode(out t, node, "type", NorvoFenXmlHelper.ReadType.Required);
            _type = TemplateHelper.GetItemTemplateTypeByString(t);
        }

        /// <summary>
        /// Casts source to ItemTemplate, so passing any other TemplateObjectBase throws
        /// InvalidCastException; the base call copies the shared fields first.
        /// </summary>
        protected override void CopyFrom(TemplateObjectBase source)
        {
            base.CopyFrom(source);

            var s = (ItemTemplate)source;

            _articleStyleName = s._articleStyleName;
            _description = s._description;
            _emptyItemCode = s._emptyItemCode;
            _name = s._name;
            _textCode = s._textCode;
            _type = s._type;
            _requiredPageFileType = s._requiredPageFileType;
        }

        #endregion Public Methods and Functions

        /// <summary>
        /// The copy shares this instance's TemplateProject and receives every field through
        /// CopyFrom, including the base-class tag and commit state. The fields are strings and an
        /// enum, so using the clone's setters leaves this instance unchanged.
        /// </summary>
        public ItemTemplate Clone()
        {
            ItemTemplate d = new ItemTemplate(TemplateProject);

            d.CopyFrom(this);

            return d;
        }
    }
}
