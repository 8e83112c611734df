/*
 * Holds one tag template: a name, a type, and the start and end tag code. It can be read from a
 * database row with the columns Name, Type, StartTag and EndTag, or from an XML node, and is
 * written back to the TagTemplate table. Rename, Store and Delete locate the stored rows by name
 * alone. Equality and ordering use the name and then the type.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.Xml;
using Zeta.EnterpriseLibrary.Data;
using Zeta.EnterpriseLibrary.Data.Base;
using Zeta.EnterpriseLibrary.Data.Caching;
using Zeta.EnterpriseLibrary.Data.Common;
using NorvoFen.RuntimeBase.Code.Model;
using NorvoFen.RuntimeBusinessLogic.Code.Template.Managers;

namespace NorvoFen.RuntimeBusinessLogic.Code.Template.Entities
{
    [DebuggerDisplay("Name = {_name}, Type = {_type}")]
    public class TagTemplate : TemplateEntityBase, IComparable, IEquatable<TagTemplate>, IComparable<TagTemplate>
    {
        private string _name;
        private string _type;
        private string _startTagCode;
        private string _endTagCode;

        #region Construction

        public TagTemplate(TemplateProject templateProject) : base(templateProject)
        {
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// An unnamed template has no stored row to update, so it takes the new name and is stored.
        /// A named one updates every row with the old name in the table.
        /// </summary>
        public void Rename(string newName)
        {
            if (IsEmpty)
            {
                Name = newName;
                Store();
                return;
            }
            // The current Name is read here as @OldName before it is reassigned below. Reversing
            // these two steps would match the rows by the new name.
            TemplateProject.DataQuerier.ExecuteNonQuery(@"UPDATE [TagTemplate] 
					SET [Name]=@NewName 
					WHERE [Name]=@OldName", TemplateProject.DataQuerier.CreateParameterCollection(TemplateProject.DataQuerier.CreateParameter("@NewName", newName), TemplateProject.DataQuerier.CreateParameter("@OldName", Name)), new DataCacheInformation("TagTemplate"));
            Name = newName;
        }

        public override void Load(DataRow row)
        {
            base.Load(row);
            DBHelper.ReadField(out _name, row["Name"]);
            DBHelper.ReadField(out _type, row["Type"]);
            DBHelper.ReadField(out _startTagCode, row["StartTag"]);
            DBHelper.ReadField(out _endTagCode, row["EndTag"]);
        }

        public override void Load(XmlNode node)
        {
            base.Load(node);
            // The name and type come from attributes, while the tag code comes from CDATA
            // sections, so the markup in the tag code can stay unescaped.
            NorvoFenXmlHelper.ReadNode(out _name, node, "name", NorvoFenXmlHelper.ReadType.ReadAttributeValue);
            NorvoFenXmlHelper.ReadNode(out _type, node, "type", NorvoFenXmlHelper.ReadType.ReadAttributeValue);
            NorvoFenXmlHelper.ReadNode(out _startTagCode, node, "starttag", NorvoFenXmlHelper.ReadType.ReadCDATASection);
            NorvoFenXmlHelper.ReadNode(out _endTagCode, node, "endtag", NorvoFenXmlHelper.ReadType.ReadCDATASection);
        }

        public override void Store(DataRow row)
        {
            base.Store(row);
            row["Name"] = DBHelper.WriteField(_name);
            row["Type"] = DBHelper.WriteField(_type);
            row["StartTag"] = DBHelper.WriteField(_startTagCode);
            row["EndTag"] = DBHelper.WriteField(_endTagCode);
        }

        public override void Store()
        {
            base.Store();
            using (IAdoNetUpdater updater = TemplateProject.DataQuerier.CreateUpdater())
            {
                // The name is embedded in the SQL with its single quotes doubled, so a'b becomes
                // 'a''b'. A null name becomes the empty string.
                updater.Open(new DataCacheInformation("TagTemplate"), string.Format(@"SELECT *
						FROM [TagTemplate] 
						WHERE [Name]='{0}'", (_name ?? string.Empty).Replace("'", "''")));
                // The fields are written into the row the updater supplies and then saved.
                DataRow row = updater.CheckGetOrAddNewRow();
                Store(row);
                updater.Update(IdentityControl.SetIdentityColumnToPrimaryKeyField);
            }
        }

        public override void Delete()
        {
            base.Delete();
            // This matches on the name only, so rows with the same name and a different Type are
            // also deleted.
            TemplateProject.DataQuerier.ExecuteNonQuery(@"DELETE FROM [TagTemplate] 
				WHERE [Name]=@Name", TemplateProject.DataQuerier.CreateParameterCollection(TemplateProject.DataQuerier.CreateParameter("@Name", _name)), new DataCacheInformation("TagTemplate"));
        }

        #endregion

        #region Compares

        public bool Equals(TagTemplate other)
        {
            if (other == null)
            {
                return false;
            }
            // Both comparisons are ordinal and case-sensitive, so "Bold" and "bold" are not equal
            // here.
            return _name.Equals(other._name) && _type.Equals(other._type);
        }

        public int CompareTo(TagTemplate other)
        {
            if (other == null)
            {
                // A null argument returns -1, which ranks this instance before null.
                return -1;
            }
            int result = 0;
            // The name is compared first and then the type, both through CheckCompareTo with the
            // shared result.
            CheckCompareTo(ref result, _name, other._name);
            CheckCompareTo(ref result, _type, other._type);
            return result;
        }

        public int CompareTo(object other)
        {
            return CompareTo(other as TagTemplate);
        }

        #endregion

        #region Properties

        /// <summary>
        /// The type string that marks HTML style templates.
        /// </summary>
        public static string HtmlStyleType
        {
            get { return "HtmlStyle"; }
        }

        public override bool IsEmpty
        {
            // A null or empty name counts as empty. The base class loaders discard such instances.
            get { return string.IsNullOrEmpty(_name); }
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public string Type
        {
            get { return _type; }
            set { _type = value; }
        }

        public string StartTagCode
        {
            get { return _startTagCode; }
            set { _startTagCode = value; }
        }

        public string EndTagCode
        {
            get { return _endTagCode; }
            set { _endTagCode = value; }
        }

        public override string UniqueKey
        {
            // For example, name "Bold" and type "HtmlStyle" give "Bold~HtmlStyle".
            get { return _name + "~" + Type; }
        }

        #endregion
    }
}
