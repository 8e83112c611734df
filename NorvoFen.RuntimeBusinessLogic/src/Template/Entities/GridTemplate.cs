using System;
using NorvoFen.RuntimeBusinessLogic.Template.Base;
using System.Xml;
using System.Diagnostics;

namespace NorvoFen.RuntimeBusinessLogic.Template.Entities
{
    /// <summary>
    /// Grid template.
    /// </summary>
    [DebuggerDisplay("Name = {_name}, Type = {_type}")]
    public class GridTemplate : TemplateEntityBase,
                                IComparable,
                                IEquatable<GridTemplate>,
                                IComparable<GridTemplate>
    {
        #region Enums

        /// <summary>
        /// Grid template type
        /// </summary>
        public enum GridTemplateType
        {
            /// <summary>
            /// Unknown
            /// </summary>
            Unknown,
            /// <summary>
            /// Area
            /// </summary>
            Area,
            /// <summary>
            /// Navigation
            /// </summary>
            Navigation,
            /// <summary>
            /// Web article overview
            /// </summary>
            WebArticleOverview,
            /// <summary>
            /// Table of content
            /// </summary>
            Toc,
            /// <summary>
            /// Database
            /// </summary>
            Database,
            /// <summary>
            /// Form
            /// </summary>
            Form
        }

        #endregion Enums

        #region Class private

        private GridTemplateType _type;
        private string _name;
        private string _description;
        private string _startCode;
        private string _endCode;
        private string _row1StartCode;
        private string _row1EndCode;
        private string _rowSeparatorCode;
        private string _row2StartCode;
        private string _row2EndCode;
        private string _columnStartCode;
        private string _columnEndCode;
        private string _columnSeparatorCode;
        private string _emptyGridCode;

        #endregion Class private

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="GridTemplate"/> class.
        /// </summary>
        /// <param name="templateProject">
        /// The template project.
        /// </param>
        public GridTemplate(TemplateProject templateProject)
            : base(templateProject)
        {
        }

        #endregion Constructor

        #region Public methods

        /// <summary>
        /// Loads the object from the specified xml node.
        /// </summary>
        /// <param name="node">
        /// The xml node to load the object from.
        /// </param>
        public override void Load(XmlNode node)
        {
            // The base Load does nothing, but the call keeps derived loading consistent if it ever
            // gains work.
            base.Load(node);

            // The name and the type below are read from attributes. Every code fragment is read
            // from a CDATA section of the named child.
            NorvoFenXmlHelper.ReadNode(out _name, node, "name",NorvoFenXmlHelper.ReadType.ReadAttributeValue);
            NorvoFenXmlHelper.ReadNode(out _description, node, "description",NorvoFenXmlHelper.ReadType.ReadCdataSection);
            NorvoFenXmlHelper.ReadNode(out _startCode, node, "start", NorvoFenXmlHelper.ReadType.ReadCdataSection);
            NorvoFenXmlHelper.ReadNode(out _endCode, node, "end", NorvoFenXmlHelper.ReadType.ReadCdataSection);
            NorvoFenXmlHelper.ReadNode(out _row1StartCode, node, "row1start", NorvoFenXmlHelper.ReadType.ReadCdataSection);
            NorvoFenXmlHelper.ReadNode(out _row1EndCode, node, "row1end", NorvoFenXmlHelper.ReadType.ReadCdataSection);
            NorvoFenXmlHelper.ReadNode(out _rowSeparatorCode, node, "rowseparator", NorvoFenXmlHelper.ReadType.ReadCdataSection);
            NorvoFenXmlHelper.ReadNode(out _row2StartCode, node, "row2start", NorvoFenXmlHelper.ReadType.ReadCdataSection);
            NorvoFenXmlHelper.ReadNode(out _row2EndCode, node, "row2end", NorvoFenXmlHelper.ReadType.ReadCdataSection);
            NorvoFenXmlHelper.ReadNode(out _columnStartCode, node, "columnstart", NorvoFenXmlHelper.ReadType.ReadCdataSection);
            NorvoFenXmlHelper.ReadNode(out _columnEndCode, node, "columnend", NorvoFenXmlHelper.ReadType.ReadCdataSection);
            NorvoFenXmlHelper.ReadNode(out _columnSeparatorCode, node, "columnseparator", NorvoFenXmlHelper.ReadType.ReadCdataSection);
            NorvoFenXmlHelper.ReadNode(out _emptyGridCode, node, "empty", NorvoFenXmlHelper.ReadType.ReadCdataSection);

            // The type is stored as text in the XML and is mapped to the enum by TemplateHelper.
            string gridTemplateType;
            NorvoFenXmlHelper.ReadNode(out gridTemplateType, node, "type", NorvoFenXmlHelper.ReadType.ReadAttributeValue);
            _type = TemplateHelper.GetGridTemplateTypeByString(gridTemplateType);
        }

        #endregion Public methods

        #region Public properties

        /// <summary>
        /// Gets a value indicating whether this instance is empty.
        /// </summary>
        /// <value>
        /// <c>true</c> if the object is empty; otherwise, <c>false</c>.
        /// </value>
        public override bool IsEmpty
        {
            // A template without a name counts as empty. The code fragments play no part in this
            // test.
            get { return string.IsNullOrEmpty(_name); }
        }

        /// <summary>
        /// Gets or sets the type.
        /// </summary>
        /// <value>The type.</value>
        public GridTemplateType Type
        {
            get { return _type; }
            set { _type = value; }
        }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        /// <value>The description.</value>
        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        /// <summary>
        /// Gets or sets the start code.
        /// </summary>
        /// <value>The start code.</value>
        public string StartCode
        {
            get { return _startCode; }
            set { _startCode = value; }
        }

        /// <summary>
        /// Gets or sets the end code.
        /// </summary>
        /// <value>The end code.</value>
        public string EndCode
        {
            get { return _endCode; }
            set { _endCode = value; }
        }

        /// <summary>
        /// Gets or sets the row1 start code.
        /// </summary>
        /// <value>The row1 start code.</value>
        public string Row1StartCode
        {
            get { return _row1StartCode; }
            set { _row1StartCode = value; }
        }

        /// <summary>
        /// Gets or sets the row1 end code.
        /// </summary>
        /// <value>The row1 end code.</value>
        public string Row1EndCode
        {
            get { return _row1EndCode; }
            set { _row1EndCode = value; }
        }

        /// <summary>
        /// Gets or sets the row separator code.
        /// </summary>
        /// <value>The row separator code.</value>
        public string RowSeparatorCode
        {
            get { return _rowSeparatorCode; }
            set { _rowSeparatorCode = value; }
        }

        /// <summary>
        /// Gets or sets the row2 start code.
        /// </summary>
        /// <value>The row2 start code.</value>
        public string Row2StartCode
        {
            get { return _row2StartCode; }
            set { _row2StartCode = value; }
        }

        /// <summary>
        /// Gets or sets the row2 end code.
        /// </summary>
        /// <value>The row2 end code.</value>
        public string Row2EndCode
        {
            get { return _row2EndCode; }
            set { _row2EndCode = value; }
        }

        /// <summary>
        /// Gets or sets the column start code.
        /// </summary>
        /// <value>The column start code.</value>
        public string ColumnStartCode
        {
            get { return _columnStartCode; }
            set { _columnStartCode = value; }
        }

        /// <summary>
        /// Gets or sets the column end code.
        /// </summary>
        /// <value>The column end code.</value>
        public string ColumnEndCode
        {
            get { return _columnEndCode; }
            set { _columnEndCode = value; }
        }

        /// <summary>
        /// Gets or sets the column separator code.
        /// </summary>
        /// <value>The column separator code.</value>
        public string ColumnSeparatorCode
        {
            get { return _columnSeparatorCode; }
            set { _columnSeparatorCode = value; }
        }

        /// <summary>
        /// Gets or sets the empty grid code.
        /// </summary>
        /// <value>The empty grid code.</value>
        public string EmptyGridCode
        {
            get { return _emptyGridCode; }
            set { _emptyGridCode = value; }
        }

        /// <summary>
        /// Gets the unique key.
        /// </summary>
        /// <value>The unique key.</value>
        public virtual string UniqueKey
        {
            // Combines the same two fields that Equals and CompareTo use. For example, name "Main"
            // with type Area gives "Main~Area".
            get { return _name + "~" + _type; }
        }

        #endregion Public properties

        #region IEquatable<GridTemplate> Members

        /// <summary>
        /// Equalses the specified other.
        /// </summary>
        /// <param name="other">
        /// The other.
        /// </param>
        /// <returns>
        /// true/false
        /// </returns>
        public bool Equals(GridTemplate other)
        {
            // A null argument is never equal to an instance.
            if (other == null)
            {
                return false;
            }

            // Equality uses only the name and the type. Description and code fragments are
            // ignored.
            return _name.Equals(other._name) &&
                   _type.Equals(other._type);
        }

        #endregion IEquatable<GridTemplate> Members

        #region IComparable Members

        /// <summary>
        /// Performs a depth comparison with another instance.
        /// </summary>
        /// <param name="other">
        /// The other instance.
        /// </param>
        /// <returns>
        /// Zero if both instances are equal
        /// Negative if this instances is less than the other one.
        /// Positive if this instances is greater than the other one.
        /// </returns>
        public int CompareTo(GridTemplate other)
        {
            // Any instance sorts before null. This is the opposite order from the null handling in
            // CheckCompareTo.
            if (other == null)
            {
                return -1;
            }

            // Names are compared first with culture-sensitive string comparison. Types are
            // compared by enum declaration order only when the names compare equal.
            int result = 0;
            CheckCompareTo(ref result,  _name,  other._name);
            CheckCompareTo(ref result,  _type,  other._type);
            return result;
        }

        /// <summary>
        /// Performs a depth comparison with another instance.
        /// </summary>
        /// <param name="other">
        /// The other instance.
        /// </param>
        /// <returns>
        /// Zero if both instances are equal
        /// Negative if this instances is less than the other one.
        /// Positive if this instances is greater than the other one.
        /// </returns>
        public int CompareTo(object other)
        {
            // An argument that is not a GridTemplate becomes null and therefore returns -1.
            return CompareTo(other as GridTemplate);
        }

        #endregion IComparable Members
    }
}
