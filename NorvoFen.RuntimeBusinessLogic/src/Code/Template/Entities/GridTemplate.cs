/*
 * Holds one grid template, a named and typed set of string fragments, and moves it between a
 * database row, an XML node and the GridTemplate table. Load(DataRow) and Load(XmlNode) fill the
 * fields, Store(DataRow) writes them back into a row, and Store() finds or adds the table row for
 * the current name and type before calling Store(DataRow). Name together with Type acts as the row
 * key, which Rename, Delete, equality and UniqueKey all rely on. The type is kept as
 * TemplateHelper's string form in both storage formats.
 */
using System;
using System.Diagnostics;
using System.Xml;
using Zeta.EnterpriseLibrary.Data;
using NorvoFen.RuntimeBase.Code.Model;

namespace NorvoFen.RuntimeBusinessLogic.Code.Template.Entities {
	[DebuggerDisplay("Name = {_name}, Type = {_type}")]
	public class GridTemplate : TemplateEntityBase, IComparable, IEquatable<GridTemplate>, IComparable<GridTemplate> {
		#region Valuetype GridTemplateType

		/// <summary>
		/// Converted to and from strings only through TemplateHelper, so the numeric values below
		/// are not what the table or XML holds.
		/// </summary>
		public enum GridTemplateType {
			Unknown = 0,
			Area = 1,
			Navigation = 2,
			WebArticleOverview = 3,
			Toc = 4,
			Database = 5,
			Form = 6,
		}

		#endregion

		/// <summary>
		/// Half of the row key together with _name; changing it before Store() makes Store() look
		/// for a different row.
		/// </summary>
		GridTemplateType _type;
		string _name;
		string _description;
		/// <summary>
		/// Each fragment field maps to one table column and one XML child element of matching name,
		/// read in the Load overloads and written in Store(DataRow).
		/// </summary>
		string _startCode;
		string _endCode;
		string _row1StartCode;
		string _row1EndCode;
		string _rowSeparatorCode;
		string _row2StartCode;
		string _row2EndCode;
		string _columnStartCode;
		string _columnEndCode;
		string _columnSeparatorCode;
		string _emptyGridCode;

		public GridTemplate(TemplateProject templateProject) : base(templateProject) {
		}

		/// <summary>
		/// With no current name there is no row to update yet, so the new name is set first and
		/// Store() then finds or adds the row for it.
		/// </summary>
		public void Rename(string newName) {
			if (this.IsEmpty) {
				Name = newName;
				Store();
				return;
			}
			const string sql =
				@"UPDATE [GridTemplate] 
					SET [Name]=@NewName 
					WHERE [Name]=@OldName AND [Type]=@Type";
			// Only the Name column is changed; the other columns keep whatever was stored, even if
			// the in-memory fields differ.
			this.TemplateProject.DataQuerier.ExecuteNonQuery(sql, this.TemplateProject.DataQuerier.CreateParameterCollection(
				this.TemplateProject.DataQuerier.CreateParameter("@NewName", newName),
				this.TemplateProject.DataQuerier.CreateParameter("@OldName", _name),
				this.TemplateProject.DataQuerier.CreateParameter("@Type", TemplateHelper.GetStringByGridTemplateType(_type))
			), new Zeta.EnterpriseLibrary.Data.Caching.DataCacheInformation("GridTemplate"));
			// Assigned only after the UPDATE, because @OldName must still carry the old _name to
			// match the row.
			Name = newName;
		}

		/// <summary>
		/// Base fields load first, then each column; the Type column is read as a string and mapped
		/// to the enum.
		/// </summary>
		public override void Load(System.Data.DataRow row) {
			base.Load(row);
			DBHelper.ReadField(out _name, row["Name"]);
			DBHelper.ReadField(out _description, row["Description"]);
			DBHelper.ReadField(out _startCode, row["Start"]);
			DBHelper.ReadField(out _endCode, row["End"]);
			DBHelper.ReadField(out _row1StartCode, row["Row1Start"]);
			DBHelper.ReadField(out _row1EndCode, row["Row1End"]);
			DBHelper.ReadField(out _rowSeparatorCode, row["RowSeparator"]);
			DBHelper.ReadField(out _row2StartCode, row["Row2Start"]);
			DBHelper.ReadField(out _row2EndCode, row["Row2End"]);
			DBHelper.ReadField(out _columnStartCode, row["ColumnStart"]);
			DBHelper.ReadField(out _columnEndCode, row["ColumnEnd"]);
			DBHelper.ReadField(out _columnSeparatorCode, row["ColumnSeparator"]);
			DBHelper.ReadField(out _emptyGridCode, row["Empty"]);
			string gridTemplateTypeString;
			DBHelper.ReadField(out gridTemplateTypeString, row["Type"]);
			_type = TemplateHelper.GetGridTemplateTypeByString(gridTemplateTypeString);
		}

		public override void Load(XmlNode node) {
			base.Load(node);
			// Name and type come from attributes of the node, every other field from a CDATA
			// section of a named child.
			NorvoFenXmlHelper.ReadNode(out _name, node, "name", NorvoFenXmlHelper.ReadType.ReadAttributeValue);
			NorvoFenXmlHelper.ReadNode(out _description, node, "description", NorvoFenXmlHelper.ReadType.ReadCDATASection);
			NorvoFenXmlHelper.ReadNode(out _startCode, node, "start", NorvoFenXmlHelper.ReadType.ReadCDATASection);
			NorvoFenXmlHelper.ReadNode(out _endCode, node, "end", NorvoFenXmlHelper.ReadType.ReadCDATASection);
			NorvoFenXmlHelper.ReadNode(out _row1StartCode, node, "row1start", NorvoFenXmlHelper.ReadType.ReadCDATASection);
			NorvoFenXmlHelper.ReadNode(out _row1EndCode, node, "row1end", NorvoFenXmlHelper.ReadType.ReadCDATASection);
			NorvoFenXmlHelper.ReadNode(out _rowSeparatorCode, node, "rowseparator", NorvoFenXmlHelper.ReadType.ReadCDATASection);
			NorvoFenXmlHelper.ReadNode(out _row2StartCode, node, "row2start", NorvoFenXmlHelper.ReadType.ReadCDATASection);
			NorvoFenXmlHelper.ReadNode(out _row2EndCode, node, "row2end", NorvoFenXmlHelper.ReadType.ReadCDATASection);
			NorvoFenXmlHelper.ReadNode(out _columnStartCode, node, "columnstart", NorvoFenXmlHelper.ReadType.ReadCDATASection);
			NorvoFenXmlHelper.ReadNode(out _columnEndCode, node, "columnend", NorvoFenXmlHelper.ReadType.ReadCDATASection);
			NorvoFenXmlHelper.ReadNode(out _columnSeparatorCode, node, "columnseparator", NorvoFenXmlHelper.ReadType.ReadCDATASection);
			NorvoFenXmlHelper.ReadNode(out _emptyGridCode, node, "empty", NorvoFenXmlHelper.ReadType.ReadCDATASection);
			string gridTemplateTypeString;
			NorvoFenXmlHelper.ReadNode(out gridTemplateTypeString, node, "type", NorvoFenXmlHelper.ReadType.ReadAttributeValue);
			_type = TemplateHelper.GetGridTemplateTypeByString(gridTemplateTypeString);
		}

		public override void Store() {
			base.Store();
			using (var updater = this.TemplateProject.DataQuerier.CreateUpdater()) {
				// The name is embedded in the query text with single quotes doubled, so "Bob's
				// grid" becomes 'Bob''s grid'; a null name is matched as an empty string.
				updater.Open(
					new Zeta.EnterpriseLibrary.Data.Caching.DataCacheInformation("GridTemplate"),
					string.Format(@"SELECT *
						FROM [GridTemplate] 
						WHERE [Name]='{0}' AND [Type]='{1}'", (_name ?? string.Empty).Replace("'", "''"), TemplateHelper.GetStringByGridTemplateType(_type)));
				// The returned row, whether found or new, is filled with every field, then written
				// back; ReturnIdentity is passed to the updater's Update call.
				var row = updater.CheckGetOrAddNewRow();
				Store(row);
				updater.Update(Zeta.EnterpriseLibrary.Data.Common.IdentityControl.ReturnIdentity);
			}
		}

		/// <summary>
		/// Writes all fields including Type as its string form, so a row filled here matches what
		/// Load(DataRow) reads.
		/// </summary>
		public override void Store(System.Data.DataRow row) {
			base.Store(row);
			row["Name"] = DBHelper.WriteField(_name);
			row["Description"] = DBHelper.WriteField(_description);
			row["Start"] = DBHelper.WriteField(_startCode);
			row["End"] = DBHelper.WriteField(_endCode);
			row["Row1Start"] = DBHelper.WriteField(_row1StartCode);
			row["Row1End"] = DBHelper.WriteField(_row1EndCode);
			row["RowSeparator"] = DBHelper.WriteField(_rowSeparatorCode);
			row["Row2Start"] = DBHelper.WriteField(_row2StartCode);
			row["Row2End"] = DBHelper.WriteField(_row2EndCode);
			row["ColumnStart"] = DBHelper.WriteField(_columnStartCode);
			row["ColumnEnd"] = DBHelper.WriteField(_columnEndCode);
			row["ColumnSeparator"] = DBHelper.WriteField(_columnSeparatorCode);
			row["Empty"] = DBHelper.WriteField(_emptyGridCode);
			row["Type"] = DBHelper.WriteField(TemplateHelper.GetStringByGridTemplateType(_type));
		}

		/// <summary>
		/// The base entity is deleted first, then every GridTemplate row with this name and type.
		/// </summary>
		public override void Delete() {
			base.Delete();
			const string sql = @"DELETE FROM [GridTemplate] 
				WHERE [Name]=@Name AND [Type]=@Type";
			this.TemplateProject.DataQuerier.ExecuteNonQuery(sql, this.TemplateProject.DataQuerier.CreateParameterCollection(
				this.TemplateProject.DataQuerier.CreateParameter("@Name", _name),
				this.TemplateProject.DataQuerier.CreateParameter("@Type", TemplateHelper.GetStringByGridTemplateType(_type))
			), new Zeta.EnterpriseLibrary.Data.Caching.DataCacheInformation("GridTemplate"));
		}

		/// <summary>
		/// Used by Rename to choose between the insert path and the UPDATE path.
		/// </summary>
		public override bool IsEmpty {
			get { return string.IsNullOrEmpty(_name); }
		}

		public GridTemplateType Type {
			get { return _type; }
			set { _type = value; }
		}

		public string Name {
			get { return _name; }
			set { _name = value; }
		}

		public string Description {
			get { return _description; }
			set { _description = value; }
		}

		public string StartCode {
			get { return _startCode; }
			set { _startCode = value; }
		}

		public string EndCode {
			get { return _endCode; }
			set { _endCode = value; }
		}

		public string Row1StartCode {
			get { return _row1StartCode; }
			set { _row1StartCode = value; }
		}

		public string Row1EndCode {
			get { return _row1EndCode; }
			set { _row1EndCode = value; }
		}

		public string RowSeparatorCode {
			get { return _rowSeparatorCode; }
			set { _rowSeparatorCode = value; }
		}

		public string Row2StartCode {
			get { return _row2StartCode; }
			set { _row2StartCode = value; }
		}

		public string Row2EndCode {
			get { return _row2EndCode; }
			set { _row2EndCode = value; }
		}

		public string ColumnStartCode {
			get { return _columnStartCode; }
			set { _columnStartCode = value; }
		}

		public string ColumnEndCode {
			get { return _columnEndCode; }
			set { _columnEndCode = value; }
		}

		public string ColumnSeparatorCode {
			get { return _columnSeparatorCode; }
			set { _columnSeparatorCode = value; }
		}

		public string EmptyGridCode {
			get { return _emptyGridCode; }
			set { _emptyGridCode = value; }
		}

		/// <summary>
		/// Joins the name and the enum's name, so "Main" with Area gives "Main~Area".
		/// </summary>
		public override string UniqueKey {
			get { return _name + "~" + _type; }
		}

		/// <summary>
		/// Equal only when both name and type match; the fragments and description are not
		/// compared.
		/// </summary>
		public bool Equals(GridTemplate other) {
			if (other == null)
				return false;
			return _name.Equals(other._name) && _type.Equals(other._type);
		}

		/// <summary>
		/// A null other sorts this instance first by returning -1; otherwise the name comparison
		/// and then the type comparison feed one running result through CheckCompareTo.
		/// </summary>
		public int CompareTo(GridTemplate other) {
			if (other == null)
				return -1;
			int compareToByte = 0;
			CheckCompareTo(ref compareToByte, _name, other._name);
			CheckCompareTo(ref compareToByte, _type, other._type);
			return compareToByte;
		}

		/// <summary>
		/// Any object that is not a GridTemplate becomes null and so yields -1.
		/// </summary>
		public int CompareTo(object other) {
			return CompareTo(other as GridTemplate);
		}
	}
}
