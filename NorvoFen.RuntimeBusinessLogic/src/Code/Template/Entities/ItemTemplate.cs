/*
 * Holds one item template (name, description, type, article style, text code and empty-item code)
 * and moves it between memory, an [ItemTemplate] table, a data row and an XML node. The name, the
 * type's string form and the article style together identify the row: Store() selects by them, and
 * Rename and Delete update or delete by them. UniqueKey joins the same three values. Both Load
 * overloads call the base first and then fill the fields. Store() opens an updater, passes the row
 * it gets to Store(DataRow), and then calls Update.
 */
using System;
using System.Diagnostics;
using System.Data;
using System.Xml;
using Ralvenor.EnterpriseLibrary.Common;
using Ralvenor.EnterpriseLibrary.Data;
using Ralvenor.EnterpriseLibrary.Data.Base;
using Ralvenor.EnterpriseLibrary.Data.Caching;
using NorvoFen.RuntimeBase.Code.Model;

using NorvoFen.RuntimeBusinessLogic.Code.Webbing.PageItems;

namespace NorvoFen.RuntimeBusinessLogic.Code.Template.Entities
{
    [DebuggerDisplay("Name = {_name}, Type = {_type}")]
    /// <summary>
    /// Item templates are the templates which are used
    /// to generate the items which are put in the Text attribute
    /// foreach iteration of the article style
    /// </summary>
    public class ItemTemplate : TemplateEntityBase, IComparable, IEquatable<ItemTemplate>, IComparable<ItemTemplate>
    {
        #region private fields private string _name --- name of the item
        private string _name;
        #endregion
        #region private fields private string _description
        private string _description;
        #endregion
        #region private fields private ItemTemplateType _type
        private ItemTemplateType _type;
        #endregion
        #region private fields private string _textCode
        private string _textCode;
        #endregion
        #region private fields private string _emptyItemCode
        private string _emptyItemCode;
        #endregion
        #region private fields private string _articleStyleName
        /// <summary>
        /// Starts as WebArticleStyle.None, so a template that is never loaded still has an
        /// article-style part for its key.
        /// </summary>
        private string _articleStyleName = WebArticleStyle.None;
        #endregion
        #region public ItemTemplate(TemplateProject templateProject)
        public ItemTemplate(TemplateProject templateProject)
            : base(templateProject)
        {            
        }
        #endregion

        #region Methods
        #region public void Rename(string newName)
        /// <summary>
        /// An empty template (null or empty name) has no stored row under an old name, so it just
        /// takes the new name and stores itself. Otherwise an UPDATE finds the row by the current
        /// name, type and article style, and only then is the in-memory name changed.
        /// </summary>
        public void Rename(string newName)
        {
            if (this.IsEmpty)
            {
                Name = newName;
                Store();
            }
            else
            {
                IAdoNetQuerier querier = this.TemplateProject.DataQuerier;
                string query = "UPDATE [ItemTemplate] \r\n" +
                    "\t\t\t\t\tSET [Name]=@NewName \r\n" +
                    "\t\t\t\t\tWHERE [Name]=@OldName AND [Type]=@Type AND [ArticleStyle]=@ArticleStyleName";
                // @OldName reads this.Name before the assignment after ExecuteNonQuery, so this
                // order is what matches the existing row; setting Name earlier would make the
                // WHERE look for the new name.
                IAdoNetParameterCollection parameters = this.TemplateProject.DataQuerier.CreateParameterCollection(
                    ((IAdoNetParameterCreator)this.TemplateProject.DataQuerier).CreateParameter("@NewName", newName),
                    ((IAdoNetParameterCreator)this.TemplateProject.DataQuerier).CreateParameter("@OldName", this.Name),
                    ((IAdoNetParameterCreator)this.TemplateProject.DataQuerier).CreateParameter("@Type", TemplateHelper.GetStringByItemTemplateType(this._type)),
                    ((IAdoNetParameterCreator)this.TemplateProject.DataQuerier).CreateParameter("@ArticleStyleName", this._articleStyleName)
                );
                querier.ExecuteNonQuery(query, parameters, new DataCacheInformation("ItemTemplate"));
                this.Name = newName;
            }
        }
        #endregion
        #region public override void Load(DataRow row)
        /// <summary>
        /// Reads the same six columns that Store(DataRow) writes. The type column holds a string,
        /// which TemplateHelper turns back into an ItemTemplateType.
        /// </summary>
        public override void Load(DataRow row)
        {
            base.Load(row);

            DBHelper.ReadField(out this._name, row["Name"]);
            DBHelper.ReadField(out this._description, row["Description"]);
            DBHelper.ReadField(out this._articleStyleName, row["ArticleStyle"]);
            DBHelper.ReadField(out this._textCode, row["Text"]);
            DBHelper.ReadField(out this._emptyItemCode, row["Empty"]);
            string itemTypeString;
            DBHelper.ReadField(out itemTypeString, row["Type"]);
            this._type = TemplateHelper.GetItemTemplateTypeByString(itemTypeString);
        }
        #endregion
        #region public override void Load(XmlNode node)
        /// <summary>
        /// Name, article style and type come from attributes; description, text and empty-item code
        /// come from CDATA sections. The type string goes through the same TemplateHelper
        /// conversion as the data-row path.
        /// </summary>
        public override void Load(XmlNode node)
        {
            base.Load(node);

            NorvoFenXmlHelper.ReadNode(out _name, node, "name", NorvoFenXmlHelper.ReadType.ReadAttributeValue);
            NorvoFenXmlHelper.ReadNode(out _articleStyleName, node, "articlestyle", NorvoFenXmlHelper.ReadType.ReadAttributeValue);
            NorvoFenXmlHelper.ReadNode(out _description, node, "description", NorvoFenXmlHelper.ReadType.ReadCDATASection);
            NorvoFenXmlHelper.ReadNode(out _textCode, node, "text", NorvoFenXmlHelper.ReadType.ReadCDATASection);
            NorvoFenXmlHelper.ReadNode(out _emptyItemCode, node, "empty", NorvoFenXmlHelper.ReadType.ReadCDATASection);
            string itemTypeString;
            NorvoFenXmlHelper.ReadNode(out itemTypeString, node, "type", NorvoFenXmlHelper.ReadType.ReadAttributeValue);
            this._type = TemplateHelper.GetItemTemplateTypeByString(itemTypeString);
        }
        #endregion
        #region public override void Store(DataRow row)
        /// <summary>
        /// Writes the type back as its string form through GetStringByItemTemplateType, so a row
        /// written here loads back to the same values through Load(DataRow).
        /// </summary>
        public override void Store(DataRow row)
        {
            base.Store(row);

            row["Name"] = DBHelper.WriteField(this._name);
            row["Description"] = DBHelper.WriteField(this._description);
            row["Type"] = DBHelper.WriteField(TemplateHelper.GetStringByItemTemplateType(this._type));
            row["ArticleStyle"] = DBHelper.WriteField(this._articleStyleName);
            row["Text"] = DBHelper.WriteField(this._textCode);
            row["Empty"] = DBHelper.WriteField(this._emptyItemCode);
        }
        #endregion

        #region public override void Store()
        /// <summary>
        /// base.Store() runs before the row is selected and written.
        /// </summary>
        public override void Store()
        {
            base.Store();

            using (IAdoNetUpdater updater = this.TemplateProject.DataQuerier.CreateUpdater())
            {
                // The key values are put straight into the SQL text, so escapeSqlLiteral doubles
                // each single quote. For example, a name of it's becomes 'it''s' inside the WHERE
                // clause.
                string query = string.Format("SELECT *\r\n" +
                        "\t\t\t\t\t\tFROM [ItemTemplate] \r\n" +
                        "\t\t\t\t\t\tWHERE [Name]='{0}' AND [Type]='{1}' AND [ArticleStyle]='{2}'",
                        escapeSqlLiteral(this._name),
                        escapeSqlLiteral(TemplateHelper.GetStringByItemTemplateType(this._type)),
                        escapeSqlLiteral(this._articleStyleName));
                updater.Open(
                    new DataCacheInformation("ItemTemplate"),
                    query);

                // The row from CheckGetOrAddNewRow is filled through Store(DataRow), and Update
                // then sends it to the table.
                DataRow newRow = updater.CheckGetOrAddNewRow();
                this.Store(newRow);

                updater.Update();
            }
        }
        #endregion

        #region private static string escapeSqlLiteral(string value)
        /// <summary>
        /// Returns null for null. string.Format writes a null argument as an empty string, so a
        /// null key part becomes '' in the query.
        /// </summary>
        private static string escapeSqlLiteral(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
        #endregion
       
        #region public override void Delete()
        /// <summary>
        /// base.Delete() runs first; then every row matching the name, type string and article
        /// style is deleted with a parameterised query.
        /// </summary>
        public override void Delete()
        {
            base.Delete();

            IAdoNetQuerier querier = this.TemplateProject.DataQuerier;
            string query = @"DELETE FROM [ItemTemplate] 
				WHERE [Name]=@Name AND [Type]=@Type AND [ArticleStyle]=@ArticleStyleName";
            IAdoNetParameterCollection parameters = 
                this.TemplateProject.DataQuerier.CreateParameterCollection(
                ((IAdoNetParameterCreator)this.TemplateProject.DataQuerier).CreateParameter("@Name", this._name),
                ((IAdoNetParameterCreator)this.TemplateProject.DataQuerier).CreateParameter("@Type", TemplateHelper.GetStringByItemTemplateType(this._type)),
                ((IAdoNetParameterCreator)this.TemplateProject.DataQuerier).CreateParameter("@ArticleStyleName", this._articleStyleName)
            ); 
            querier.ExecuteNonQuery(query, parameters, new DataCacheInformation("ItemTemplate"));
        }
        #endregion
        #endregion
        #region Properites
        #region public override bool IsEmpty
        /// <summary>
        /// Only the name is checked. Rename uses this to choose between a plain Store and an
        /// UPDATE.
        /// </summary>
        public override bool IsEmpty
        {
            get
            {
                return string.IsNullOrEmpty(this._name);
            }
        }
        #endregion
        #region public string Name
        public string Name
        {
            get { return this._name; }
            set { this._name = value; }
        }
        #endregion
        #region public string Description
        public string Description
        {
            get { return this._description; }
            set { this._description = value; }
        }
        #endregion
        #region public ItemTemplateType Type
        public ItemTemplateType Type
        {
            get { return this._type; }
            set { this._type = value; }
        }
        #endregion
        #region public string ArticleStyleName
        public string ArticleStyleName
        {
            get { return this._articleStyleName; }
            set { this._articleStyleName = value; }
        }
        #endregion
        #region public string TextCode
        public string TextCode
        {
            get { return this._textCode; }
            set { this._textCode = value; }
        }
        #endregion
        #region public string EmptyItemCode
        public string EmptyItemCode
        {
            get { return this._emptyItemCode; }
            set { this._emptyItemCode = value; }
        }
        #endregion
        #region public override string UniqueKey
        /// <summary>
        /// Uses _type as string.Format renders it, not the database string form. For example, name
        /// "List" with article style "None" gives "List~&lt;type&gt;~None".
        /// </summary>
        public override string UniqueKey
        {
            get
            {
                string key = string.Format("{0}~{1}~{2}", this._name, this._type, this._articleStyleName);
                return key;
            }
        }

        #endregion



        #endregion
        #region IEquatable<ItemTemplate> Members
        /// <summary>
        /// Equality compares name, description, type and article style, while CompareTo uses name
        /// and type, so the two can disagree.
        /// </summary>
        public bool Equals(ItemTemplate other)
        {
            if (other == null)
            {
                return false;
            }
            else
            {
                // Null names or descriptions compare equal only to null.
                return string.Equals(this._name, other._name) && string.Equals(this._description, other._description)
                    && object.Equals(this._type, other._type) && string.Equals(this._articleStyleName, other._articleStyleName);
            }
        }

        /// <summary>
        /// A null argument returns -1, so this instance sorts before null. result starts at 0 and
        /// is passed by ref to CheckCompareTo, first for the name and then for the type.
        /// </summary>
        public int CompareTo(ItemTemplate other)
        {
            if (other == null)
            {
                return -1;
            }
            int result = 0;

            DBObjectBase.CheckCompareTo<string>(ref result, this._name, other._name);
            DBObjectBase.CheckCompareTo<ItemTemplateType>(ref result, this._type, other._type);

            return result;
        }

        #endregion
        #region IComparable Members
        /// <summary>
        /// An argument that is not an ItemTemplate becomes null through "as", so this returns -1
        /// instead of throwing.
        /// </summary>
        public int CompareTo(object other)
        {
            return CompareTo(other as ItemTemplate);
        }
        #endregion
    }
}
