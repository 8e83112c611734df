using System;
using System.Diagnostics;
using System.Xml;
using NorvoFen.RuntimeBusinessLogic.Template.Base;

namespace NorvoFen.RuntimeBusinessLogic.Template.Entities
{
	/// <summary>
	/// Holds information about defined templates for custom tags. 
	/// </summary>
	[DebuggerDisplay("Name = {_name}, Type = {_type}")]
	public sealed class TagTemplate : TemplateEntityBase, IComparable, IEquatable<TagTemplate>, IComparable<TagTemplate>
	{
		private string _name;
		private string _type;
		private string _startTagCode;
		private string _endTagCode;
		
		public TagTemplate(TemplateProject templateProject) :
			base(templateProject)
		{
		}

		/// <summary>
		/// Reads name and type from attributes, and the start and end code from CDATA sections.
		/// </summary>
		public override void Load(XmlNode node)
		{
			base.Load(node);

			NorvoFenXmlHelper.ReadNode(out _name, node, "name", NorvoFenXmlHelper.ReadType.ReadAttributeValue);
			NorvoFenXmlHelper.ReadNode(out _type, node, "type", NorvoFenXmlHelper.ReadType.ReadAttributeValue);
			NorvoFenXmlHelper.ReadNode(out _startTagCode, node, "starttag", NorvoFenXmlHelper.ReadType.ReadCdataSection);
			NorvoFenXmlHelper.ReadNode(out _endTagCode, node, "endtag", NorvoFenXmlHelper.ReadType.ReadCdataSection);
		}

		/// <summary>
		/// Type for defining html style templates.
		/// </summary>
		public static string HtmlStyleType
		{
			get { return "HtmlStyle"; }
		}

		/// <summary>
		/// A template without a name counts as empty, whatever its other fields hold.
		/// </summary>
		public override bool IsEmpty
		{
			get { return string.IsNullOrEmpty(_name); }
		}

		public string Name
		{
			get { return _name; }
		}

		public string Type
		{
			get { return _type; }
		}

		/// <summary>
		/// Holds code for starting the start tag for the given custom tag.
		/// Can have parameter expressions.
		/// </summary>
		public string StartTagCode
		{
			get { return _startTagCode; }
		}

		/// <summary>
		/// Holds code for ending the start tag and starting the end tag for the given custom tag.
		/// Can have parameter expressions.
		/// </summary>
		public string EndTagCode
		{
			get { return _endTagCode; }
		}

		public bool Equals(TagTemplate other)
		{
			if (other == null)
			{
				return false;
			}
			// Name and type are compared ordinally and case-sensitively. A null name or type
			// equals only another null.
			return string.Equals(_name, other._name) && string.Equals(_type, other._type);
		}

		/// <summary>
		/// Compares two instances of the <see cref="TagTemplate"/> class.
		/// Compares the properties <see cref="Name"/> and <see cref="Type"/>.
		/// </summary>
		public int CompareTo(TagTemplate other)
		{
			// null sorts after every instance.
			if (other == null)
			{
				return -1;
			}
			int val = 0;
			// CheckCompareTo folds each comparison into val, so Name is compared first and Type
			// second.
			TemplateObjectBase.CheckCompareTo(ref val, _name, other._name);
			TemplateObjectBase.CheckCompareTo(ref val, _type, other._type);
			return val;
		}

		public int CompareTo(object other)
		{
			// A non-TagTemplate argument becomes null, so it compares as -1 and does not throw.
			return CompareTo(other as TagTemplate);
		}
	}
}
