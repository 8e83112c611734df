using System;
using System.Xml;
using NorvoFen.RuntimeBusinessLogic.Template.Base;
using NorvoFen.RuntimeBase.Localization;

namespace NorvoFen.RuntimeBusinessLogic.Template.Entities {
	/// <summary>
	/// A class representing a template for the texts in the application.
	/// </summary>
	[System.Diagnostics.DebuggerDisplay("Name = {_name}, Type = {_type}, Value = {_value}")]
	public sealed class TextTemplate : TemplateEntityBase, IComparable, IEquatable<TextTemplate>, IComparable<TextTemplate> {
		#region Privates

		enum TextTemplateType {
			[LocalizableDescription("Str_TextTemplateType_None", typeof(NorvoFen.RuntimeBusinessLogic.Properties.Resources))]
			None, [LocalizableDescription("Str_TextTemplateType_Form", typeof(NorvoFen.RuntimeBusinessLogic.Properties.Resources))]
			Form = 2
		}

		#endregion

		string _name;
		TextTemplateType _type;
		string _typeName;
		string _value;
		string _referenceUniqueID;

		/// <summary>
		/// Initializes a new instance of the <see cref="TextTemplate"/> class.
		/// </summary>
		public TextTemplate(TemplateProject templateProject)
			: base(templateProject) {
		}


		/// <summary>
		/// Loads the specified node.
		/// </summary>
		/// <param name="node">The node.</param>
		public override void Load(XmlNode node) {
			base.Load(node);
			NorvoFenXmlHelper.ReadNode(out _name, node, "name", NorvoFenXmlHelper.ReadType.ReadAttributeValue);
			NorvoFenXmlHelper.ReadNode(out _typeName, node, "type", NorvoFenXmlHelper.ReadType.ReadAttributeValue);
			NorvoFenXmlHelper.ReadNode(out _referenceUniqueID, node, "referenceuniqueid",
				NorvoFenXmlHelper.ReadType.ReadCdataSection);
			NorvoFenXmlHelper.ReadNode(out _value, node, "value", NorvoFenXmlHelper.ReadType.ReadCdataSection);
			// Must follow reading the type attribute; a text with no type attribute may fail here
			// when the helper leaves the type name null.
			_type = getTextTemplateTypeByString(_typeName);
		}

		private static TextTemplateType getTextTemplateTypeByString(string str) {
			// Matches without regard to case; any type other than "form" becomes None.
			switch (str.ToLowerInvariant()) {
				case "form":
					return TextTemplateType.Form;
				default:
					return TextTemplateType.None;
			}
		}

		/// <summary>
		/// Gets a value indicating whether this instance is empty.
		/// </summary>
		/// <value><c>true</c> if this instance is empty; otherwise, <c>false</c>.</value>
		public override bool IsEmpty {
			get { return string.IsNullOrEmpty(_name); }
		}

		/// <summary>
		/// Gets the name of the type.
		/// </summary>
		/// <value>The name of the type.</value>
		public string TypeName {
			get { return _typeName; }
		}

		/// <summary>
		/// Gets the reference unique ID.
		/// </summary>
		/// <value>The reference unique ID.</value>
		public string ReferenceUniqueID {
			get { return _referenceUniqueID; }
		}

		/// <summary>
		/// Gets the name.
		/// </summary>
		/// <value>The name.</value>
		public string Name {
			get { return _name; }
		}

		/// <summary>
		/// Gets the value.
		/// </summary>
		/// <value>The value.</value>
		public string Value {
			get { return _value; }
		}

		#region IEquatable<TextTemplate> Members

		/// <summary>
		/// Indicates whether this instance and a specified object are equal.
		/// </summary>
		/// <param name="other">Another object to compare to.</param>
		/// <returns>
		/// true if <paramref name="other"/> and this instance are the same type and represent the same value; otherwise, false.
		/// </returns>
		public bool Equals(TextTemplate other) {
			if (other == null) {
				return false;
			}
			// Names are compared with case, while lookups by name ignore case, so two texts
			// differing only in case are not equal.
			return _name.Equals(other._name) && _type.Equals(other._type);
		}

		#endregion

		#region IComparable<TextTemplate> Members

		/// <summary>
		/// Compares the current instance with another object of the same type and returns an integer that indicates whether the current instance precedes, follows, or occurs in the same position in the sort order as the other object.
		/// </summary>
		/// <param name="other">An object to compare with this instance.</param>
		/// <returns>
		/// A 32-bit signed integer that indicates the relative order of the objects being compared. The return value has these meanings: Value Meaning Less than zero This instance precedes <paramref name="other"/> in the sort order. Zero This instance occurs in the same position in the sort order as <paramref name="other"/>. Greater than zero This instance follows <paramref name="other"/> in the sort order.
		/// </returns>
		public int CompareTo(TextTemplate other) {
			if (other == null) {
				// A null other sorts after this instance, and CompareTo(object) passes null for
				// objects that are not texts.
				return -1;
			}

			int ret = 0;
			// The name decides first; the type only breaks a tie, assuming the helper leaves a
			// nonzero result unchanged.
			TemplateObjectBase.CheckCompareTo(ref ret, _name, other._name);
			TemplateObjectBase.CheckCompareTo(ref ret, _type, other._type);
			return ret;
		}

		#endregion

		#region IComparable Members

		/// <summary>
		/// Compares the current instance with another object of the same type.
		/// </summary>
		/// <param name="other">An object to compare with this instance.</param>
		/// <returns>
		/// A 32-bit signed integer that indicates the relative order of the objects being compared. The return value has these meanings: Value Meaning Less than zero This instance is less than <paramref name="other"/>. Zero This instance is equal to <paramref name="other"/>. Greater than zero This instance is greater than <paramref name="other"/>.
		/// </returns>
		public int CompareTo(object other) {
			return CompareTo(other as TextTemplate);
		}

		#endregion
	}
}
