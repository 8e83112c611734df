/*
 * Holds one tag template read from XML: a name, a free-text type, and start and end tag markup.
 * Load reads the name and type as required elements and the two markup fragments as optional ones.
 * Templates are ordered by name and then type, and they are equal when both match.
 */
using System;
using System.Diagnostics;
using System.Xml;
using NorvoFen.CommonInterfaces;
using NorvoFen.LegacyRuntimeBase.Model;
using NorvoFen.LegacyRuntimeBase.Sys;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Template.Core.Entities
{
    [DebuggerDisplay("Name = {_name}, Type = {_type}")]
    public sealed class TagTemplate : TemplateObjectBase,
                                      IComparable, IEquatable<TagTemplate>, IComparable<TagTemplate>
    {
        private string _endTagCode;
        private string _name;
        private string _startTagCode;

        /// <summary>
        /// Kept as a plain string rather than an enum; HtmlStyleType supplies the one value named
        /// in this class, "HtmlStyle".
        /// </summary>
        private string _type;

        public TagTemplate(TemplateProject templateProject) : base(templateProject)
        {
        }

        /// <summary>
        /// A fixed type name that can be compared against Type instead of repeating the literal.
        /// </summary>
        public static string HtmlStyleType
        {
            get { return "HtmlStyle"; }
        }

        #region Public Properties

        public override bool IsEmpty
        {
            get { return string.IsNullOrEmpty(_name); }
        }

        #endregion Public Properties

        public string Name
        {
            get { return _name; }
        }

        public string Type
        {
            get { return _type; }
        }

        public string StartTagCode
        {
            get { return _startTagCode; }
        }

        public string EndTagCode
        {
            get { return _endTagCode; }
        }

        #region IComparable Members

        public int CompareTo(object other)
        {
            return CompareTo(other as TagTemplate);
        }

        #endregion IComparable Members

        #region IComparable<TagTemplate> Members

        /// <summary>
        /// Orders by name, then by the type string when names match; a null other sorts after this
        /// instance.
        /// </summary>
        public int CompareTo(TagTemplate other)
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

        #endregion IComparable<TagTemplate> Members

        #region IEquatable<TagTemplate> Members

        public bool Equals(TagTemplate other)
        {
            if (other == null)
            {
                return false;
            }

            // Both strings use ordinal equality, so "HtmlStyle" and "htmlstyle" count as different
            // types.
            return _name.Equals(other._name) && _type.Equals(other._type);
        }

        #endregion IEquatable<TagTemplate> Members

        #region Public Methods and Functions

        public override void Load(XmlNode node)
        {
            base.Load(node);

            NorvoFenXmlHelper.ReadNode(out _name, node, "name", NorvoFenXmlHelper.ReadType.Required);
            NorvoFenXmlHelper.ReadNode(out _type, node, "type", NorvoFenXmlHelper.ReadType.Required);

            NorvoFenXmlHelper.ReadNode(out _startTagCode, node, "starttag", NorvoFenXmlHelper.ReadType.Optional);
            NorvoFenXmlHelper.ReadNode(out _endTagCode, node, "endtag", NorvoFenXmlHelper.ReadType.Optional);
        }
        #endregion Public Methods and Functions
    }
}
