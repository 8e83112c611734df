/*
 * A named text template read from one XML node: name, type name, a manually-modified flag, a
 * reference ID and a value. Load reads the node after the base class, then maps the type name to
 * the internal enum, "form" in any letter case to Form and any other name to None. Ordering and
 * equality both use only the name and that enum type, not the value or the reference ID.
 */
using System;
using System.Diagnostics;
using System.Xml;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.LegacyRuntimeBase.Localization;
using NorvoFen.LegacyRuntimeBase.Sys;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Template.Core.Entities
{
    [DebuggerDisplay("Name = {_name}, Type = {_type}, Value = {_value}")]
    public sealed class TextTemplate : TemplateObjectBase, IComparable, IEquatable<TextTemplate>,
        IComparable<TextTemplate>
    {
        private string _name;
        private string _referenceUniqueID;
        private TextTemplateType _type;
        private string _typeName;
        private string _value;

        public TextTemplate(TemplateProject templateProject)
            : base(templateProject)
        {
        }

        /// <summary>
        /// A template counts as empty when no name was read.
        /// </summary>
        public override bool IsEmpty
        {
            get { return string.IsNullOrEmpty(_name); }
        }

        public string TypeName
        {
            get { return _typeName; }
        }

        public string ReferenceUniqueID
        {
            get { return _referenceUniqueID; }
        }

        public string Name
        {
            get { return _name; }
        }

        public string Value
        {
            get { return _value; }
        }

        /// <summary>
        ///     Gets a value indicating whether this text template was manually modified.
        /// </summary>
        public bool ManuallyModified { get; private set; }

        internal TextTemplateType Type
        {
            get { return _type; }
        }

        #region IComparable Members

        public int CompareTo(object other)
        {
            // A null argument, or any object that is not a TextTemplate, becomes null through "as"
            // and so returns -1.
            return CompareTo(other as TextTemplate);
        }

        #endregion

        #region IComparable<TextTemplate> Members

        public int CompareTo(TextTemplate other)
        {
            if (other == null)
            {
                // A null other makes this instance compare as less, returning -1.
                return -1;
            }

            var result = 0;

            // The running result is passed by reference to the base CheckCompareTo, first for the
            // names and then for the types.
            CheckCompareTo(ref result, _name, other._name);
            CheckCompareTo(ref result, Type, other.Type);

            return result;
        }

        #endregion

        #region IEquatable<TextTemplate> Members

        public bool Equals(TextTemplate other)
        {
            // Matches CompareTo's key: two templates with the same name and type are equal even if
            // their values differ.
            return other != null && _name.Equals(other._name) &&
                   Type.Equals(other.Type);
        }

        #endregion

        /// <summary>
        ///     Reads information from an XML node.
        /// </summary>
        /// <param name="node">Any node which contains the required node frame of the XML tree.</param>
        public override void Load(XmlNode node)
        {
            base.Load(node);


            // Name, type and manuallyModified are optional nodes, while referenceuniqueid and
            // value are read as mandatory.
            NorvoFenXmlHelper.ReadNode(out _name, node, "name",
                                           NorvoFenXmlHelper.ReadType.Optional);

            NorvoFenXmlHelper.ReadNode(out _typeName, node, "type",
                                           NorvoFenXmlHelper.ReadType.Optional);

            string deletedTemp;
            NorvoFenXmlHelper.ReadNode(out deletedTemp, node, "manuallyModified",
                                           NorvoFenXmlHelper.ReadType.Optional);
            // The flag comes from ConvertHelper.ToBoolean applied to the optional node's text.
            ManuallyModified = ConvertHelper.ToBoolean(deletedTemp);

            NorvoFenXmlHelper.ReadNode(out _referenceUniqueID, node, "referenceuniqueid",
                                           NorvoFenXmlHelper.ReadType.Mandatory);
            NorvoFenXmlHelper.ReadNode(out _value, node, "value",
                                           NorvoFenXmlHelper.ReadType.Mandatory);

            // The type has to be derived after _typeName has been read just above.
            _type = GetTextTemplateTypeByString(_typeName);
        }

        /// <summary>
        ///     Representative matching for TextTemplateType strings
        /// </summary>
        private static TextTemplateType GetTextTemplateTypeByString(string str)
        {
            // Lowercasing makes the match case-insensitive; for example "FORM" gives Form and
            // "text" gives None.
            switch (str.ToLowerInvariant())
            {
                case "form":
                    return TextTemplateType.Form;
                default:
                    return TextTemplateType.None;
            }
        }

        #region Nested type: TextTemplateType

        internal enum TextTemplateType
        {
            /// <summary>
            /// Each member carries a resource key for its localized description; the numeric values
            /// are 0 and 2.
            /// </summary>
            [LocalizableDescription("Str_TextTemplateType_None", typeof (Properties.Resources))] None = 0,
            [LocalizableDescription("Str_TextTemplateType_Form", typeof (Properties.Resources))] Form = 2
        }

        #endregion
    }
}
