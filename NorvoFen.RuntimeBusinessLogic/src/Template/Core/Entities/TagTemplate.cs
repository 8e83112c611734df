/*
 * Holds one tag template read from the template XML: a name, a type string, and the start and end
 * code fragments. Every value is read-only and comes only from Load, which lets the base class
 * read its part first. Ordering and equality both key on name and then type.
 */
using System;
using System.Diagnostics;
using System.Xml;
using NorvoFen.RuntimeBase.Sys;

namespace NorvoFen.RuntimeBusinessLogic.Template.Core.Entities
{
	[DebuggerDisplay("Name = {_name}, Type = {_type}")]
	public sealed class TagTemplate : TemplateObjectBase, IComparable, IEquatable<TagTemplate>, IComparable<TagTemplate>
	{
		#region Fields

		private string _endTagCode;
		private string _name;
		private string _startTagCode;
		private string _type;

		#endregion

		#region Constructors

		public TagTemplate(TemplateProject templateProject)
			: base(templateProject)
		{
		}

		#endregion

		#region Static properties

		/// <summary>
		/// This constant type string can be compared against a template's Type value.
		/// </summary>
		public static string HtmlStyleType
		{
			get { return "HtmlStyle"; }
		}

		#endregion

		#region Properties

		/// <summary>
		/// Emptiness depends only on whether the name is null or empty.
		/// </summary>
		public override bool IsEmpty
		{
			get { return String.IsNullOrEmpty(_name); }
		}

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

		#endregion

		#region Public methods

		#region IComparer

		/// <summary>
		/// An argument that is not a TagTemplate becomes null through the as cast and gets -1.
		/// </summary>
		public int CompareTo(object other)
		{
			return CompareTo(other as TagTemplate);
		}

		public int CompareTo(TagTemplate other)
		{
			if (other == null)
			{
				// A null argument sorts after any template, so -1 is returned.
				return -1;
			}

			int result = 0;

			// Name is compared before type, with both comparisons sharing the result passed by
			// reference.
			CheckCompareTo(ref result, _name, other._name);
			CheckCompareTo(ref result, _type, other._type);

			return result;
		}

		#endregion

		#region IEquatable

		public bool Equals(TagTemplate other)
		{
			if (other == null)
			{
				return false;
			}

			// Equality uses name and type, the same two keys as CompareTo; a null name or type
			// equals only another null.
			return (string.Equals(_name, other._name) && string.Equals(_type, other._type));
		}

		#endregion

		public override void Load(XmlNode node)
		{
			base.Load(node);

			// Name and type are read in ReadOuterXml mode, and the two tag code fragments below
			// are read in ReadInnerXml mode.
			NorvoFenXmlHelper.ReadNode(out _name, node, "name", NorvoFenXmlHelper.ReadType.ReadOuterXml);
			NorvoFenXmlHelper.ReadNode(out _type, node, "type", NorvoFenXmlHelper.ReadType.ReadOuterXml);

			NorvoFenXmlHelper.ReadNode(out _startTagCode, node, "starttag", NorvoFenXmlHelper.ReadType.ReadInnerXml);
			NorvoFenXmlHelper.ReadNode(out _endTagCode, node, "endtag", NorvoFenXmlHelper.ReadType.ReadInnerXml);
		}

		#endregion
	}
}
