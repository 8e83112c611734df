/*
 * Holds one item template of a template project: its name, item type, article style, and the code
 * fragments for a filled item and for an empty item. Load lets the base class read its part first,
 * then fills the fields from child nodes and maps the type text through TemplateHelper. CopyFrom
 * copies every field, and Clone uses it to build a new instance bound to the same project.
 * Ordering keys on name and type, while equality keys on name and description, so the two can
 * disagree.
 */
using System;
using System.Diagnostics;
using System.Xml;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Articles;

namespace NorvoFen.RuntimeBusinessLogic.Template.Core.Entities
{
	[DebuggerDisplay("Name = {_name}, type = {_type}, article style name = {_articleStyleName}")]
	public sealed class ItemTemplate : TemplateObjectBase, IComparable, IEquatable<ItemTemplate>, IComparable<ItemTemplate>
	{
		#region Fields

		private string _description;
		private string _emptyItemCode;
		private string _name;
		private string _requiredPageFileType;
		private string _textCode;
		private ItemTemplateType _type;
		/// <summary>
		/// The default survives only on instances that never run Load or CopyFrom, because Load's
		/// out argument always assigns this field.
		/// </summary>
		private string _articleStyleName = WebArticleStyle.None;

		#endregion

		#region Constructors

		public ItemTemplate(TemplateProject templateProject)
			: base(templateProject)
		{
		}

		#endregion

		#region Properties

		/// <summary>
		/// An item template without a name counts as empty, whether the name is null or an empty
		/// string.
		/// </summary>
		public override bool IsEmpty
		{
			get { return String.IsNullOrEmpty(_name); }
		}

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
		/// This property has no setter, so the value comes only from Load or CopyFrom.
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

		#endregion

		#region Public methods

		#region IComparer

		/// <summary>
		/// Any object that is not an ItemTemplate becomes null through the as cast and so gets -1,
		/// the same as a null argument.
		/// </summary>
		public int CompareTo(object other)
		{
			return CompareTo(other as ItemTemplate);
		}

		public int CompareTo(ItemTemplate other)
		{
			// A null argument sorts after this instance, so -1 places the non-null template first.
			if (other == null)
			{
				return -1;
			}

			int result = 0;

			// The running result is passed by reference to the base helper with name first and
			// type second, so name is the primary ordering key.
			CheckCompareTo(ref result, _name, other._name);
			CheckCompareTo(ref result, _type, other._type);

			return result;
		}

		#endregion

		#region IEquatable

		public bool Equals(ItemTemplate other)
		{
			if (other == null)
			{
				return false;
			}

			// Equality compares name and description, not the name and type that CompareTo uses,
			// and string.Equals treats two nulls as equal.
			return (String.Equals(_name, other._name) && String.Equals(_description, other._description));
		}

		#endregion

		public override void Load(XmlNode node)
		{
			// The base class reads its part of the node before this class reads its own fields.
			base.Load(node);

			NorvoFenXmlHelper.ReadNode(out _name, node, "name", NorvoFenXmlHelper.ReadType.ReadOuterXml);
			NorvoFenXmlHelper.ReadNode(out _requiredPageFileType, node, "requiredPageFileType", NorvoFenXmlHelper.ReadType.ReadOuterXml);
			NorvoFenXmlHelper.ReadNode(out _articleStyleName, node, "articlestyle", NorvoFenXmlHelper.ReadType.ReadOuterXml);

			NorvoFenXmlHelper.ReadNode(out _description, node, "description", NorvoFenXmlHelper.ReadType.ReadInnerXml);
			NorvoFenXmlHelper.ReadNode(out _textCode, node, "text", NorvoFenXmlHelper.ReadType.ReadInnerXml);
			NorvoFenXmlHelper.ReadNode(out _emptyItemCode, node, "empty", NorvoFenXmlHelper.ReadType.ReadInnerXml);

			// The type is read as plain text and converted to ItemTemplateType by TemplateHelper,
			// not parsed here.
			string typeString;
			NorvoFenXmlHelper.ReadNode(out typeString, node, "type", NorvoFenXmlHelper.ReadType.ReadOuterXml);
			_type = TemplateHelper.GetItemTemplateTypeByString(typeString);
		}

		#endregion

		#region CopierBase

		protected override void CopyFrom(TemplateObjectBase source)
		{
			base.CopyFrom(source);

			// The cast throws InvalidCastException if source is another TemplateObjectBase
			// subtype, so callers must pass an ItemTemplate.
			ItemTemplate sourceItemTemplate = (ItemTemplate) source;

			_articleStyleName = sourceItemTemplate._articleStyleName;
			_description = sourceItemTemplate._description;
			_emptyItemCode = sourceItemTemplate._emptyItemCode;
			_name = sourceItemTemplate._name;
			_textCode = sourceItemTemplate._textCode;
			_type = sourceItemTemplate._type;
			_requiredPageFileType = sourceItemTemplate._requiredPageFileType;
		}

		public ItemTemplate Clone()
		{
			// The clone shares this instance's TemplateProject, and CopyFrom then gives it every
			// field value.
			ItemTemplate clone = new ItemTemplate(this.TemplateProject);
			clone.CopyFrom(this);
			return clone;
		}

		#endregion
	}
}
