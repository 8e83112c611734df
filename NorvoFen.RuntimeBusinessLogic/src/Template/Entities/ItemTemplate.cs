/*
 * Holds one item template of a template project: its name, type, article style, description,
 * required page file type and two code blocks. Load fills it from an XML node, with some values
 * taken from attributes and others from CDATA sections. Equals matches on name and description,
 * while CompareTo orders by name and then type, so the two do not use the same fields. Clone
 * builds a new instance on the same template project and copies every field through CopyFrom.
 */
using System;
using System.Diagnostics;
using System.Xml;

using NorvoFen.RuntimeBusinessLogic.Template.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Articles;


namespace NorvoFen.RuntimeBusinessLogic.Template.Entities {

[DebuggerDisplay("Name = {_name}, Type = {_type}")]
public sealed class ItemTemplate : TemplateEntityBase, IComparable, IEquatable<ItemTemplate>, IComparable<ItemTemplate> {

	public ItemTemplate(TemplateProject templateProject) : base(templateProject) {
		// Nothing
	}


	/// <summary>
	/// The base data is read first, then each value is read into its field. name,
	/// requiredPageFileType, articlestyle and type come from attributes, while description, text
	/// and empty come from CDATA sections. The type is read as text and mapped to ItemTemplateType
	/// by TemplateHelper.
	/// </summary>
	public override void Load(XmlNode node) {
		base.Load(node);

		NorvoFenXmlHelper.ReadNode(out this._name, node, "name", NorvoFenXmlHelper.ReadType.ReadAttributeValue);
		NorvoFenXmlHelper.ReadNode(out this._requiredPageFileType, node, "requiredPageFileType", NorvoFenXmlHelper.ReadType.ReadAttributeValue);
		NorvoFenXmlHelper.ReadNode(out this._articleStyleName, node, "articlestyle", NorvoFenXmlHelper.ReadType.ReadAttributeValue);
		NorvoFenXmlHelper.ReadNode(out this._description, node, "description", NorvoFenXmlHelper.ReadType.ReadCdataSection);
		NorvoFenXmlHelper.ReadNode(out this._textCode, node, "text", NorvoFenXmlHelper.ReadType.ReadCdataSection);
		NorvoFenXmlHelper.ReadNode(out this._emptyItemCode, node, "empty", NorvoFenXmlHelper.ReadType.ReadCdataSection);

		string typeAsString;
		NorvoFenXmlHelper.ReadNode(out typeAsString, node, "type", NorvoFenXmlHelper.ReadType.ReadAttributeValue);
		this._type = TemplateHelper.GetItemTemplateTypeByString(typeAsString);
	}


	#region IEmpty Members
	/// <summary>
	/// A template whose name is null or "" counts as empty, whatever its other fields hold.
	/// </summary>
	public override bool IsEmpty {
		get {
			return (string.IsNullOrEmpty(this._name));
		}
	}
	#endregion IEmpty Members


	#region PROPERTIES
	public string Name {
		get {
			return this._name;
		}
		set {
			this._name = value;
		}
	}


	public ItemTemplateType Type {
		get {
			return this._type;
		}
		set {
			this._type = value;
		}
	}


	public String ArticleStyleName {
		get {
			return this._articleStyleName;
		}
		set {
			this._articleStyleName = value;
		}
	}


	public string TextCode {
		get {
			return this._textCode;
		}
		set {
			this._textCode = value;
		}
	}
	#endregion PROPERTIES


	/// <summary>
	/// Has no setter, so only Load and CopyFrom can change this value.
	/// </summary>
	public string RequiredPageFileType {
		get {
			return this._requiredPageFileType;
		}
	}


	public string EmptyItemCode {
		get {
			return this._emptyItemCode;
		}
		set {
			this._emptyItemCode = value;
		}
	}


	//--------------------------------------------------------------------------------------------


	#region IEquatable<ItemTemplate> Members
	public bool Equals(ItemTemplate other) {
		// Equality compares name and description only; null values are compared as values.
		if (other == null) {
			return false;
		}

		return (string.Equals(this._name, other._name) && string.Equals(this._description, other._description));
	}
	#endregion


	#region IComparable<ItemTemplate> Members
	/// <summary>
	/// A null argument returns -1, which puts this instance before null when sorting. The running
	/// result starts at 0 and is passed by reference to a name check and then a type check, so name
	/// comes before type in the ordering.
	/// </summary>
	public int CompareTo(ItemTemplate other) {
		if (other == null) {
			return -1;
		}

		int result = 0;

		TemplateObjectBase.CheckCompareTo(ref result, this._name, other._name);
		TemplateObjectBase.CheckCompareTo(ref result, this._type, other._type);

		return result;
	}
	#endregion IComparable<ItemTemplate> Members


	#region IComparable Members
	public int CompareTo(object other) {
		// Any object that is not an ItemTemplate becomes null through the as cast, so it also gets
		// -1.
		return this.CompareTo(other as ItemTemplate);
	}
	#endregion IComparable Members


	// --------------------------------- CLONE -----------------------------
	protected override void CopyFrom(TemplateObjectBase source) {
		// Each field declared here must be copied in this method; a field left out would keep its
		// default in every Clone.
		base.CopyFrom(source);

		ItemTemplate src = (ItemTemplate)source;
		this._articleStyleName = src._articleStyleName;
		this._description = src._description;
		this._emptyItemCode = src._emptyItemCode;
		this._name = src._name;
		this._textCode = src._textCode;
		this._type = src._type;

		this._requiredPageFileType = src._requiredPageFileType;
	}


	/// <summary>
	/// The copy shares the same TemplateProject. The copied fields are strings and an
	/// ItemTemplateType, so changing the clone's properties does not affect the original.
	/// </summary>
	public ItemTemplate Clone() {
		var newObj = new ItemTemplate(this.TemplateProject);
		newObj.CopyFrom(this);
		return newObj;
	}


	#region FIELDS
	string _name;
	string _description;
	ItemTemplateType _type;
	string _textCode;
	string _requiredPageFileType;
	string _emptyItemCode;

	/// <summary>
	/// Load always replaces this default, because an out argument must be assigned. The default
	/// only lasts on instances that are built without loading.
	/// </summary>
	string _articleStyleName = WebArticleStyle.None;
	#endregion FIELDS


}
}
