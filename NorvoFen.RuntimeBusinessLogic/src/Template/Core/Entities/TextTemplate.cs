/*
 * Holds one text template read from the template XML: a name, a type string with its mapped enum,
 * a reference unique ID, the text value and a manually-modified flag. Load lets the base class
 * read first, fills every field, and maps the type text last, because the mapping needs the type
 * name read before it. Ordering and equality key on the name and the mapped type.
 */
using System;
using System.Diagnostics;
using System.Xml;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.RuntimeBase.Localization;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.Properties;

namespace NorvoFen.RuntimeBusinessLogic.Template.Core.Entities
{
	[DebuggerDisplay("Name = {_name}, Type = {_type}, Value = {_value}")]
	public sealed class TextTemplate : TemplateObjectBase, IComparable, IEquatable<TextTemplate>, IComparable<TextTemplate>
	{
		#region Nested type: TextTemplateType

		/// <summary>
		/// Form has the explicit value 2, and None is 0, which is also the default for an instance
		/// that has not been loaded.
		/// </summary>
		internal enum TextTemplateType
		{
			[LocalizableDescription("Str_TextTemplateType_None", typeof (Resources))] None,
			[LocalizableDescription("Str_TextTemplateType_Form", typeof (Resources))] Form = 2
		}

		#endregion

		#region Fields

		private string _name;
		private string _referenceUniqueID;
		private TextTemplateType _type;
		private string _typeName;
		private string _value;

		#endregion

		#region Constructors

		public TextTemplate(TemplateProject templateProject)
			: base(templateProject)
		{
		}

		#endregion

		#region Properties

		public override bool IsEmpty
		{
			get { return String.IsNullOrEmpty(_name); }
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
		/// Shows whether the user changed data in the template weblets
		/// </summary>
		public bool ManuallyModified { get; private set; }

		internal TextTemplateType Type
		{
			get { return _type; }
		}

		#endregion

		#region Public methods

		#region IComparer

		/// <summary>
		/// An argument that is not a TextTemplate becomes null through the as cast and gets -1.
		/// </summary>
		public int CompareTo(object other)
		{
			return CompareTo(other as TextTemplate);
		}

		public int CompareTo(TextTemplate other)
		{
			if (other == null)
			{
				return -1;
			}

			int result = 0;

			CheckCompareTo(ref result, _name, other._name);
			// The mapped enum is compared, not the raw type name, so the types "Form" and "FORM"
			// compare as the same here.
			CheckCompareTo(ref result, Type, other.Type);

			return result;
		}

		#endregion

		#region IEquatable

		public bool Equals(TextTemplate other)
		{
			if (other == null)
			{
				return false;
			}

			// Equality also uses the mapped type, so two templates with the same name and the
			// types "foo" and "bar" are equal, because both types map to None.
			return (_name.Equals(other._name) && Type.Equals(other.Type));
		}

		#endregion

		public override void Load(XmlNode node)
		{
			base.Load(node);

			NorvoFenXmlHelper.ReadNode(out _name, node, "name", NorvoFenXmlHelper.ReadType.ReadOuterXml);
			NorvoFenXmlHelper.ReadNode(out _typeName, node, "type", NorvoFenXmlHelper.ReadType.ReadOuterXml);
			string manuallyModifiedString;
			NorvoFenXmlHelper.ReadNode(out manuallyModifiedString, node, "manuallyModified", NorvoFenXmlHelper.ReadType.ReadOuterXml);
			// The flag comes from ConvertHelper.ToBoolean applied to the raw text of the
			// manuallyModified node.
			ManuallyModified = ConvertHelper.ToBoolean(manuallyModifiedString);

			NorvoFenXmlHelper.ReadNode(out _referenceUniqueID, node, "referenceuniqueid", NorvoFenXmlHelper.ReadType.ReadInnerXml);
			NorvoFenXmlHelper.ReadNode(out _value, node, "value", NorvoFenXmlHelper.ReadType.ReadInnerXml);

			// The mapping runs after _typeName has been read, because it works from that string.
			_type = GetTextTemplateTypeByString(_typeName);
		}

		#endregion

		private static TextTemplateType GetTextTemplateTypeByString(string str)
		{
			// The match ignores case, so "Form" and "FORM" both map to Form, and any other name
			// maps to None.
			switch (str.ToLowerInvariant())
			{
				case "form":
					return TextTemplateType.Form;

				default:
					return TextTemplateType.None;
			}
		}
	}
}
