/*
 * Represents one text template stored in the TextTemplate table of a template project, keyed by
 * name together with type. It loads from a data row or an XML node, deriving the enum type from
 * the type string through TemplateHelper. Store() writes it back through an updater opened on the
 * row matching that key, and Rename and Delete run parameterized statements against the same key.
 * Equality, ordering and UniqueKey all rest on name and type.
 */
using System;
using System.Data;
using Ralvenor.EnterpriseLibrary.Data;
using NorvoFen.RuntimeBusinessLogic.Code.Template.TemplatesSets;
using Ralvenor.EnterpriseLibrary.Data.Base;
using NorvoFen.RuntimeBase.Code.Localization;
using NorvoFen.RuntimeBusinessLogic.Properties;
using System.Xml;
using Ralvenor.EnterpriseLibrary.Data.Caching;
using Ralvenor.EnterpriseLibrary.Data.Common;
using Ralvenor.EnterpriseLibrary.Windows;
using NorvoFen.RuntimeBase.Code.Model;
using System.Diagnostics;

namespace NorvoFen.RuntimeBusinessLogic.Code.Template.Entities {
	[DebuggerDisplay("Name = {_name}, Type = {_type}")]
	public class TextTemplate : TemplateEntityBase, IComparable, IEquatable<TextTemplate>, IComparable<TextTemplate> {
		public enum TextTemplateType {
			[LocalizableDescription("Str_TextTemplateType_None", typeof(Resources))]
			None = 0,
			/// <summary>
			/// Values are explicit, so Form is 2 and not the next number after None.
			/// </summary>
			[LocalizableDescription("Str_TextTemplateType_Form", typeof(Resources))]
			Form = 2
		}

		private string _name;
		private TextTemplateType _type;
		/// <summary>
		/// Raw type text as read; Store writes it back when the mapped type is None.
		/// </summary>
		private string _typeName;
		private string _value;
		private string _referenceUniqueID;

		public TextTemplate(TemplateProject templateProject)
			: base(templateProject) { }

		/// <summary>
		/// A template without a name has no stored row to update, so it is simply named and stored;
		/// otherwise the row with the old name and type is renamed in place.
		/// </summary>
		public void Rename(string newName) {
			if (this.IsEmpty) {
				this.Name = newName;
				this.Store();
				return;
			}

			this.TemplateProject.DataQuerier.ExecuteNonQuery("UPDATE [TextTemplate] \r\n" +
					"\t\t\t\t\tSET [Name]=@NewName \r\n" +
					"\t\t\t\t\tWHERE [Name]=@OldName AND [Type]=@Type",
					this.TemplateProject.DataQuerier.CreateParameterCollection(
							this.TemplateProject.DataQuerier.CreateParameter("@NewName", newName),
							this.TemplateProject.DataQuerier.CreateParameter("@OldName", this._name),
							this.TemplateProject.DataQuerier.CreateParameter("@Type", TemplateHelper.GetStringByTextTemplateType(this._type))),
					new DataCacheInformation("TextTemplate")
				);
			// Changed only after the statement runs, so if it throws the object keeps its old
			// name.
			this.Name = newName;
		}

		public override void Load(DataRow row) {
			base.Load(row);

			DBHelper.ReadField(out this._name, row["Name"]);
			DBHelper.ReadField(out this._value, row["Value"]);
			DBHelper.ReadField(out this._typeName, row["Type"]);
			DBHelper.ReadField(out this._referenceUniqueID, row["ReferenceUniqueID"]);

			// The enum type is always derived from the text, never read as a number.
			this._type = TemplateHelper.GetTextTemplateTypeByString(this._typeName);
		}

		public override void Load(XmlNode node) {
			base.Load(node);

			NorvoFenXmlHelper.ReadNode(out this._name, node, "name", NorvoFenXmlHelper.ReadType.ReadAttributeValue);
			NorvoFenXmlHelper.ReadNode(out this._typeName, node, "type", NorvoFenXmlHelper.ReadType.ReadAttributeValue);
			// Name and type come from attributes, while reference ID and value are read as CDATA
			// sections.
			NorvoFenXmlHelper.ReadNode(out this._referenceUniqueID, node, "referenceuniqueid", NorvoFenXmlHelper.ReadType.ReadCDATASection);
			NorvoFenXmlHelper.ReadNode(out this._value, node, "value", NorvoFenXmlHelper.ReadType.ReadCDATASection);

			this._type = TemplateHelper.GetTextTemplateTypeByString(this._typeName);
		}

		public override void Store(DataRow row) {
			base.Store(row);

			row["Name"] = DBHelper.WriteField(this._name);
			row["Value"] = DBHelper.WriteField(this._value);
			row["ReferenceUniqueID"] = DBHelper.WriteField(this._referenceUniqueID);
			// For type None the raw text from loading is written instead of the mapped name, so a
			// type string that mapped to None keeps its original text.
			if (this._type == TextTemplateType.None) {
				row["Type"] = DBHelper.WriteField(this._typeName);
			}
			else {
				row["Type"] = DBHelper.WriteField(TemplateHelper.GetStringByTextTemplateType(this._type));
			}
		}

		/// <summary>
		/// The key values are placed in the SELECT text with single quotes doubled, e.g. the name
		/// O'Neil becomes 'O''Neil'.
		/// </summary>
		public override void Store() {
			base.Store();

			using (IAdoNetUpdater updater = this.TemplateProject.DataQuerier.CreateUpdater()) {
				updater.Open(new DataCacheInformation("TextTemplate"), String.Format(
						"SELECT *" +
						"\r\n\t\t\t\t\t\tFROM [TextTemplate] " +
						"\r\n\t\t\t\t\t\tWHERE [Name]='{0}' AND [Type]='{1}'",
						(this._name ?? String.Empty).Replace("'", "''"),
						(TemplateHelper.GetStringByTextTemplateType(this._type) ?? String.Empty).Replace("'", "''"))
					);

				DataRow row = updater.CheckGetOrAddNewRow();
				// Fills the row through Store(DataRow), so both store paths write the same
				// columns.
				this.Store(row);

				updater.Update(IdentityControl.RetrieveIdentityColumnValue);
			}
		}

		public override void Delete() {
			base.Delete();

			this.TemplateProject.DataQuerier.ExecuteNonQuery("DELETE " +
						"\r\n\t\t\t\tFROM [TextTemplate] " +
						"\r\n\t\t\t\tWHERE [Name]=@Name AND [Type]=@Type",
						this.TemplateProject.DataQuerier.CreateParameterCollection(
								this.TemplateProject.DataQuerier.CreateParameter("@Name", this._name),
								this.TemplateProject.DataQuerier.CreateParameter("@Type", TemplateHelper.GetStringByTextTemplateType(this._type))),
						new DataCacheInformation("TextTemplate")
					);
		}

		public override bool IsEmpty {
			get {
				// A template without a name counts as empty, which Rename uses to decide between
				// storing and updating.
				return String.IsNullOrEmpty(this._name);
			}
		}
		public TextTemplateType Type { get { return this._type; } set { this._type = value; } }
		public string TypeName { get { return this._typeName; } set { this._typeName = value; } }
		public string ReferenceUniqueID { get { return this._referenceUniqueID; } set { this._referenceUniqueID = value; } }
		public string Name { get { return this._name; } set { this._name = value; } }
		public string Value { get { return this._value; } set { this._value = value; } }

		public override string UniqueKey {
			get {
				// Combines the name with the enum name, e.g. "Contact~Form".
				return string.Format("{0}~{1}", _name, _type);
			}
		}

		#region IEquatable<TextTemplate> Member

		public bool Equals(TextTemplate other) {
			if (other == null) return false;
			// The name is compared by String.Equals, which is case-sensitive.
			return this._name.Equals(other._name) && this._type.Equals(other._type);
		}

		#endregion

		#region IComparable<TextTemplate> Member

		public int CompareTo(TextTemplate other) {
			// A null other sorts after this instance.
			if (other == null) return -1;
			int result = 0;

			// Name is checked first and type second.
			DBObjectBase.CheckCompareTo(ref result, this._name, other._name);
			DBObjectBase.CheckCompareTo(ref result, this._type, other._type);

			return result;
		}
		#endregion

		#region IComparable Member

		public int CompareTo(object other) {
			// Any object that is not a TextTemplate becomes null and so compares as -1.
			return this.CompareTo(other as TextTemplate);
		}
		#endregion

	}
}
