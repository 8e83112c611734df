/*
 * Holds one grid template read from XML: a name, a GridTemplateType, and the markup fragments for
 * the start and end of a grid, its rows, columns and paragraphs, and an empty grid. Load fills the
 * fields from child elements of the given node and converts the type text into the enum. Templates
 * are ordered by name and then type, and they are equal when both match. A template with no name
 * reports itself as empty. StartCode is the only part that can be changed after loading.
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
    public sealed class GridTemplate : TemplateObjectBase,
                                       IComparable, IEquatable<GridTemplate>, IComparable<GridTemplate>
    {
        #region Enums

        /// <summary>
        /// Category of a grid template; Load sets it from the required "type" element through
        /// TemplateHelper.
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

        #endregion Enums

        /// <summary>
        /// Markup fragments read by Load from optional elements, so what they hold depends on what
        /// the template XML supplies.
        /// </summary>
        private string _columnEndCode;
        private string _columnSeparatorCode;
        private string _columnStartCode;
        private string _description;
        private string _emptyGridCode;
        private string _endCode;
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
        private GridTemplateType _type;

        public GridTemplate(TemplateProject templateProject) : base(templateProject)
        {
        }

        #region Public Properties

        /// <summary>
        /// A template without a name, such as one that has not been loaded yet, reports itself as
        /// empty.
        /// </summary>
        public override bool IsEmpty
        {
            get { return string.IsNullOrEmpty(_name); }
        }

        #endregion Public Properties

        #region IComparable Members

        /// <summary>
        /// A non-GridTemplate argument becomes null through the as-cast, and this instance then
        /// sorts before it with -1.
        /// </summary>
        public int CompareTo(object other)
        {
            return CompareTo(other as GridTemplate);
        }

        #endregion IComparable Members

        public GridTemplateType Type
        {
            get { return _type; }
        }

        public string Name
        {
            get { return _name; }
        }

        /// <summary>
        /// The only fragment with a setter, so code can replace the start markup after Load.
        /// </summary>
        public string StartCode
        {
            get { return _startCode; }
            set { _startCode = value; }
        }

        public string EndCode
        {
            get { return _endCode; }
        }

        public string Row1StartCode
        {
            get { return _row1StartCode; }
        }

        public string Row1EndCode
        {
            get { return _row1EndCode; }
        }

        public string RowSeparatorCode
        {
            get { return _rowSeparatorCode; }
        }

        public string Row2StartCode
        {
            get { return _row2StartCode; }
        }

        public string Row2EndCode
        {
            get { return _row2EndCode; }
        }

        public string ColumnStartCode
        {
            get { return _columnStartCode; }
        }

        public string ColumnEndCode
        {
            get { return _columnEndCode; }
        }

        public string ColumnSeparatorCode
        {
            get { return _columnSeparatorCode; }
        }

        public string EmptyGridCode
        {
            get { return _emptyGridCode; }
        }

        public string ParagraphStartCode
        {
            get { return _paragraphStartCode; }
        }

        public string ParagraphEndCode
        {
            get { return _paragraphEndCode; }
        }

        public string ParagraphColumnStartCode
        {
            get { return _paragraphColumnStartCode; }
        }

        public string ParagraphColumnEndCode
        {
            get { return _paragraphColumnEndCode; }
        }

        #region IComparable<GridTemplate> Members

        /// <summary>
        /// The name decides the order, and the type is compared only when names are equal, because
        /// CheckCompareTo leaves a nonzero result untouched. For example, comparing names "Alpha"
        /// and "Beta" gives a negative result, and the type is never looked at.
        /// </summary>
        public int CompareTo(GridTemplate other)
        {
            if (other == null)
            {
                // A null other sorts after this instance.
                return -1;
            }

            int a = 0;

            CheckCompareTo(ref a, _name, other._name);
            CheckCompareTo(ref a, _type, other._type);

            return a;
        }

        #endregion IComparable<GridTemplate> Members

        #region IEquatable<GridTemplate> Members

        public bool Equals(GridTemplate other)
        {
            if (other == null)
            {
                return false;
            }

            // Uses the same two keys as CompareTo, so whenever this returns true, CompareTo
            // returns 0 for the same pair.
            return _name.Equals(other._name) && _type.Equals(other._type);
        }

        #endregion IEquatable<GridTemplate> Members

        #region Public Methods and Functions

        public override void Load(XmlNode node)
        {
            base.Load(node);

            // Name and type are the only required elements; every markup fragment is optional.
            NorvoFenXmlHelper.ReadNode(out _name, node, "name", NorvoFenXmlHelper.ReadType.Required);
            NorvoFenXmlHelper.ReadNode(out _description, node, "description", NorvoFenXmlHelper.ReadType.Optional);
            NorvoFenXmlHelper.ReadNode(out _startCode, node, "start", NorvoFenXmlHelper.ReadType.Optional);
            NorvoFenXmlHelper.ReadNode(out _endCode, node, "end", NorvoFenXmlHelper.ReadType.Optional);

            NorvoFenXmlHelper.ReadNode(out _row1StartCode, node, "row1start", NorvoFenXmlHelper.ReadType.Optional);
            NorvoFenXmlHelper.ReadNode(out _row1EndCode, node, "row1end", NorvoFenXmlHelper.ReadType.Optional);
            NorvoFenXmlHelper.ReadNode(out _rowSeparatorCode, node, "rowseparator", NorvoFenXmlHelper.ReadType.Optional);
            NorvoFenXmlHelper.ReadNode(out _row2StartCode, node, "row2start", NorvoFenXmlHelper.ReadType.Optional);
            NorvoFenXmlHelper.ReadNode(out _row2EndCode, node, "row2end", NorvoFenXmlHelper.ReadType.Optional);

            NorvoFenXmlHelper.ReadNode(out _columnStartCode, node, "columnstart", NorvoFenXmlHelper.ReadType.Optional);
            NorvoFenXmlHelper.ReadNode(out _columnEndCode, node, "columnend", NorvoFenXmlHelper.ReadType.Optional);
            NorvoFenXmlHelper.ReadNode(out _columnSeparatorCode, node, "columnseparator", NorvoFenXmlHelper.ReadType.Optional);

            NorvoFenXmlHelper.ReadNode(out _emptyGridCode, node, "empty", NorvoFenXmlHelper.ReadType.Optional);

            // These element names are camel-cased, unlike the all-lowercase names above.
            NorvoFenXmlHelper.ReadNode(out _paragraphStartCode, node, "paragraphStart", NorvoFenXmlHelper.ReadType.Optional);
            NorvoFenXmlHelper.ReadNode(out _paragraphEndCode, node, "paragraphEnd", NorvoFenXmlHelper.ReadType.Optional);
            NorvoFenXmlHelper.ReadNode(out _paragraphColumnStartCode, node, "paragraphColumnStart", NorvoFenXmlHelper.ReadType.Optional);
            NorvoFenXmlHelper.ReadNode(out _paragraphColumnEndCode, node, "paragraphColumnEnd", NorvoFenXmlHelper.ReadType.Optional);

            string t;

            // The type is read as text and converted to the enum by TemplateHelper, which
            // determines what unrecognized text becomes.
            NorvoFenXmlHelper.ReadNode(out t, node, "type", NorvoFenXmlHelper.ReadType.Required);
            _type = TemplateHelper.GetGridTemplateTypeByString(t);
        }

        #endregion Public Methods and Functions
    }
}
