/*
 * Grid template read from XML. It holds a name, a GridTemplateType and the markup snippets used
 * for the grid start and end, two row styles, row and column separators, columns, paragraphs and
 * an empty grid. Load fills every field from child nodes, reading name and type as required and
 * the snippets as optional, and converts the type text into the enum. Identity is name plus type:
 * both CompareTo overloads and Equals use only these two fields, name first. After loading,
 * StartCode is the only value that can be changed from outside.
 */
using System;
using System.Diagnostics;
using System.Xml;
using NorvoFen.RuntimeBase.Sys;

namespace NorvoFen.RuntimeBusinessLogic.Template.Core.Entities
{
    /// <summary>
    /// A grid template ('GridType')
    /// </summary>
    [DebuggerDisplay("Name = {_name}, Type = {_type}")]
    public sealed class GridTemplate : TemplateObjectBase, IComparable, IEquatable<GridTemplate>, IComparable<GridTemplate>
    {
        #region Fields

        /// <summary>
        /// The code fields hold raw markup text taken from the XML. Until Load runs they are null.
        /// </summary>
        private string _columnEndCode;
        private string _columnSeparatorCode;
        private string _columnStartCode;
        private string _description;
        private string _emptyGridCode;
        private string _endCode;
        /// <summary>
        /// Besides identity, the name decides IsEmpty.
        /// </summary>
        private string _name;
        private string _paragraphColumnEndCode;
        private string _paragraphColumnStartCode;
        private string _paragraphEndCode;
        private string _paragraphStartCode;
        private string _row1EndCode;
        private string _row1StartCode;
        private string _row2EndCode;
        private string _row2StartCode;
        private string _rowSeparatorCode;
        private string _startCode;
        /// <summary>
        /// Until Load assigns it, this holds the enum default, Unknown.
        /// </summary>
        private GridTemplateType _type;

        #endregion

        #region Construction

        /// <summary>
        /// Constructor
        /// </summary>
        public GridTemplate(TemplateProject templateProject)
            : base(templateProject)
        {
        }

        #endregion

        #region Implementation of IEmpty

        /// <summary>
        /// True before Load, or when the name node gave null or an empty string.
        /// </summary>
        public override bool IsEmpty
        {
            get
            {
                return string.IsNullOrEmpty(_name);
            }
        }

        #endregion

        /// <summary>
        /// Unknown is the first member, value 0, and is therefore the default value of a field of
        /// this type.
        /// </summary>
        public enum GridTemplateType
        {
            Unknown,

            Area,

            Navigation,

            WebArticleOverview,

            Toc,

            Database,
            
            Form
        }

        #region Public Properties

        public GridTemplateType Type
        {
            get
            {
                return _type;
            }
        }

        public string Name
        {
            get
            {
                return _name;
            }
        }

        /// <summary>
        /// The only setter on this type. Every other snippet changes only through Load.
        /// </summary>
        public string StartCode
        {
            get
            {
                return _startCode;
            }
            set
            {
                _startCode = value;
            }
        }

        public string EndCode
        {
            get
            {
                return _endCode;
            }
        }

        public string Row1StartCode
        {
            get
            {
                return _row1StartCode;
            }
        }

        public string Row1EndCode
        {
            get
            {
                return _row1EndCode;
            }
        }

        public string RowSeparatorCode
        {
            get
            {
                return _rowSeparatorCode;
            }
        }

        public string Row2StartCode
        {
            get
            {
                return _row2StartCode;
            }
        }

        public string Row2EndCode
        {
            get
            {
                return _row2EndCode;
            }
        }

        public string ColumnStartCode
        {
            get
            {
                return _columnStartCode;
            }
        }

        public string ColumnEndCode
        {
            get
            {
                return _columnEndCode;
            }
        }

        public string ColumnSeparatorCode
        {
            get
            {
                return _columnSeparatorCode;
            }
        }

        public string EmptyGridCode
        {
            get
            {
                return _emptyGridCode;
            }
        }

        public string ParagraphStartCode
        {
            get
            {
                return _paragraphStartCode;
            }
        }

        public string ParagraphEndCode
        {
            get
            {
                return _paragraphEndCode;
            }
        }

        public string ParagraphColumnStartCode
        {
            get
            {
                return _paragraphColumnStartCode;
            }
        }

        public string ParagraphColumnEndCode
        {
            get
            {
                return _paragraphColumnEndCode;
            }
        }

        #endregion

        #region Implementation of IComparable

        /// <summary>
        /// A null argument, or one that is not a GridTemplate, returns -1, so this instance sorts
        /// first. Any GridTemplate goes on to the typed overload.
        /// </summary>
        public int CompareTo(object other)
        {
            GridTemplate otherTemplateExpression = other as GridTemplate;
            if (otherTemplateExpression == null)
            {
                return -1;
            }
            
            return CompareTo(otherTemplateExpression);
        }

        #endregion

        #region Implementation of IComparable<GridTemplate>

        /// <summary>
        /// The name is compared first. The type only decides when the names are equal, because
        /// CheckCompareTo does nothing once the result is non-zero. Example: "A"/Navigation against
        /// "B"/Area is negative because of the names alone. "A"/Area against "A"/Navigation
        /// compares the enum values 1 and 2 and is negative. A null name sorts before a non-null
        /// one.
        /// </summary>
        public int CompareTo(GridTemplate other)
        {
            if (other == null)
            {
                return -1;
            }

            int asc = 0;

            CheckCompareTo(ref asc, _name, other._name);
            CheckCompareTo(ref asc, _type, other._type);

            return asc;
        }

        #endregion

        #region Implementation of IEquatable<GridTemplate>

        /// <summary>
        /// Compares names with the ordinal string Equals and types with the enum Equals. This
        /// instance's name must be non-null, as it is after a successful Load, or _name.Equals
        /// throws NullReferenceException.
        /// </summary>
        public bool Equals(GridTemplate other)
        {
            if (other == null)
            {
                return false;
            }

            return _name.Equals(other._name) && _type.Equals(other._type);
        }

        #endregion

        /// <summary>
        /// Base state is loaded first. Name and type use the Required read type and all other nodes
        /// the Optional one. The out parameters overwrite every field, so loading again replaces
        /// all previous values.
        /// </summary>
        public override void Load(XmlNode node)
        {
            base.Load(node);
            NorvoFenXmlHelper.ReadNode(out _name, node, "name", NorvoFenXmlHelper.ReadType.RequiredLegacyFallback);
            NorvoFenXmlHelper.ReadNode(out _description, node, "description", NorvoFenXmlHelper.ReadType.OptionalLegacyFallback);
            NorvoFenXmlHelper.ReadNode(out _startCode, node, "start", NorvoFenXmlHelper.ReadType.OptionalLegacyFallback);
            NorvoFenXmlHelper.ReadNode(out _endCode, node, "end", NorvoFenXmlHelper.ReadType.OptionalLegacyFallback);
            NorvoFenXmlHelper.ReadNode(out _row1StartCode, node, "row1start", NorvoFenXmlHelper.ReadType.OptionalLegacyFallback);
            NorvoFenXmlHelper.ReadNode(out _row1EndCode, node, "row1end", NorvoFenXmlHelper.ReadType.OptionalLegacyFallback);
            NorvoFenXmlHelper.ReadNode(out _rowSeparatorCode, node, "rowseparator", NorvoFenXmlHelper.ReadType.OptionalLegacyFallback);
            NorvoFenXmlHelper.ReadNode(out _row2StartCode, node, "row2start", NorvoFenXmlHelper.ReadType.OptionalLegacyFallback);
            NorvoFenXmlHelper.ReadNode(out _row2EndCode, node, "row2end", NorvoFenXmlHelper.ReadType.OptionalLegacyFallback);
            NorvoFenXmlHelper.ReadNode(out _columnStartCode, node, "columnstart", NorvoFenXmlHelper.ReadType.OptionalLegacyFallback);
            NorvoFenXmlHelper.ReadNode(out _columnEndCode, node, "columnend", NorvoFenXmlHelper.ReadType.OptionalLegacyFallback);
            NorvoFenXmlHelper.ReadNode(out _columnSeparatorCode, node, "columnseparator", NorvoFenXmlHelper.ReadType.OptionalLegacyFallback);
            NorvoFenXmlHelper.ReadNode(out _emptyGridCode, node, "empty", NorvoFenXmlHelper.ReadType.OptionalLegacyFallback);
            NorvoFenXmlHelper.ReadNode(out _paragraphStartCode, node, "paragraphStart", NorvoFenXmlHelper.ReadType.OptionalLegacyFallback);
            NorvoFenXmlHelper.ReadNode(out _paragraphEndCode, node, "paragraphEnd", NorvoFenXmlHelper.ReadType.OptionalLegacyFallback);
            NorvoFenXmlHelper.ReadNode(out _paragraphColumnStartCode, node, "paragraphColumnStart", NorvoFenXmlHelper.ReadType.OptionalLegacyFallback);
            NorvoFenXmlHelper.ReadNode(out _paragraphColumnEndCode, node, "paragraphColumnEnd", NorvoFenXmlHelper.ReadType.OptionalLegacyFallback);
            string typeString;
            NorvoFenXmlHelper.ReadNode(out typeString, node, "type", NorvoFenXmlHelper.ReadType.RequiredLegacyFallback);
            // The conversion from text to GridTemplateType is done entirely by TemplateHelper.
            _type = TemplateHelper.GetGridTemplateTypeByString(typeString);
        }
    }
}
