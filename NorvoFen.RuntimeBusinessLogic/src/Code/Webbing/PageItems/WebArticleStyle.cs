/*
 * Persists an article style to the ArticleStyle table, keyed by its Name, and moves it in and out
 * of XML for transfer between projects. A private LoadOrigin flag decides whether Store writes to
 * the database: it starts as Database, LoadFromXml switches it to Xml, and CopyFrom carries it
 * over to clones. Store and Delete call the base implementation first. Writes go through the
 * project's DataQuerier, and Store(string) and Delete add change-log entries.
 */
using System;
using Zeta.EnterpriseLibrary.Data;
using Zeta.EnterpriseLibrary.Data.Base;
using Zeta.EnterpriseLibrary.Data.Caching;
using System.Data.Common;
using System.Xml;
using System.Data;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Styles;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.PageItems
{
	public class WebArticleStyle: WebStyleBase
	{
        #region ctor
		public WebArticleStyle(WebProject webProject): base(webProject)
		{
		}
        #endregion ctor

        /// <summary>
        /// Raises Storing before any database write; only a style loaded from the database is then
        /// written back under its current name through Store(string).
        /// </summary>
        public override void Store()
        {
            base.Store();
            if (this._loadedFrom == LoadOrigin.Database)
            {
                if (null != this.Storing)
                {
                    this.Storing(this);
                }
                Store(this.Name);
            }
            else
            {
                // if we got the object from another source (e.g. xml), we don't store it with
                // the same name. this is intended. think of exporting/importing to/from other
                // projects ...
                if (null != this.Storing)
                {
                    this.Storing(this);
                }
            }
            CheckEnsureNamesAdjusted();
        }

        public void Store(string newName)
        {
            using (IAdoNetUpdater adoNetUpdater = WebProject.DataQuerier.CreateUpdater())
            {
                // Selects by the name held before this call, with single quotes doubled so the
                // name forms a valid SQL literal.
                adoNetUpdater.Open(new DataCacheInformation("ArticleStyle"), string.Format(
                    @"SELECT *
						FROM [ArticleStyle] 
						WHERE [Name]='{0}'", (this.Name ?? string.Empty).Replace("'", "''")));
                // The new name is set before the row is filled, so the row found under the old
                // name is saved with the new one. For example, with Name "A", Store("B") selects
                // the 'A' row and saves it as 'B'; when Store() calls this, both names are equal.
                Name = newName;
                DataRow dataRow = adoNetUpdater.CheckGetOrAddNewRow();
                Store(dataRow);
                // IsEmpty is read after the row is filled and chooses between an Insert and an
                // Update change-log entry.
                bool wasNewRow = IsEmpty;
                adoNetUpdater.Update();
                WriteChangeLogEntry(wasNewRow ? RuntimeBusinessLogic.Code.Webbing.ChangeLog.WebChangeLogOperationType.Insert : RuntimeBusinessLogic.Code.Webbing.ChangeLog.WebChangeLogOperationType.Update);
            }
            CheckEnsureNamesAdjusted();
        }

        public XmlDocument StoreToXml()
        {
            // we could also query just this entry ...
            DataRow row = WebProject.DataQuerier.ExecuteRow(@"SELECT TOP 1 *
				FROM [ArticleStyle]", new DataCacheInformation("ArticleStyle"));

            // The first table row serves only as a container with the table's columns; Store
            // overwrites its values with this style's, and no Update is issued here.
            Store(row);

            // With TOP 1 the table holds just that row, so the XML describes this style alone.
            XmlDocument result = RuntimeBase.Code.Model.DBObjectBase.ConvertTableToXml(row.Table);
            return result;
        }

        public void LoadFromXml(XmlDocument xml)
        {
            // Set before parsing, so the style counts as XML-loaded even when the document yields
            // no rows; only the first row is loaded.
            this._loadedFrom = LoadOrigin.Xml;
            DataTable table = RuntimeBase.Code.Model.DBObjectBase.ConvertXmlToTable(xml);
            if (null != table && table.Rows.Count > 0)
            {
                Load(table.Rows[0]);
            }
        }

        public override void Delete()
        {
            base.Delete ();

            IAdoNetQuerier querier = WebProject.DataQuerier;
            string sql = @"DELETE FROM [ArticleStyle] 
				WHERE [Name]=@Name";

            // Parameterised by the current Name, so every row that carries that name is deleted.
            IAdoNetParameterCollection parameters = WebProject.DataQuerier.CreateParameterCollection(WebProject.DataQuerier.CreateParameter(@"@Name", Name));

            querier.ExecuteNonQuery(sql, parameters, new DataCacheInformation("ArticleStyle"));
            WriteChangeLogEntry(RuntimeBusinessLogic.Code.Webbing.ChangeLog.WebChangeLogOperationType.Delete);
        }

        public void Rename(string newName)
        {
            if (Name != newName)
            {
                IAdoNetQuerier querier = WebProject.DataQuerier;

                string sqlCheckNewNameUsed = @"SELECT COUNT(*)
						FROM [ArticleStyle]
						WHERE [ArticleStyle].[Name]=@Name";
                IAdoNetParameterCollection parametersCheckNewNameUsed = WebProject.DataQuerier.CreateParameterCollection(WebProject.DataQuerier.CreateParameter(@"@Name", newName));
                int cntNewNameUsed = Convert.ToInt32(querier.ExecuteValue(sqlCheckNewNameUsed, parametersCheckNewNameUsed, new DataCacheInformation("ArticleStyle")));
                // An existing row with the new name stops the rename before anything is changed.
                if (cntNewNameUsed > 0)
                {
                    throw new ApplicationException(string.Format(Properties.Resources.Str_WebArticleStyle_ThisNameAlreadyExists, newName));
                }

                if (IsEmpty)
                {
                    // neither id nor a guid ... update page the ugly way
                    Name = newName;
                    // Store then selects by the new name, already shown to be unused, so a
                    // database-loaded style is written as a fresh row.
                    Store();
                }
                else
                {
                    // Renames the row in place and gives it a new UniqueStoreID; the in-memory
                    // Name changes only after the UPDATE has run.
                    string sqlUpdatePageName = @"UPDATE [ArticleStyle] 
							SET [Name]=@NewName,
							[UniqueStoreID]=@UniqueStoreID
							WHERE [Name]=@OldName";

                    IAdoNetParameterCollection parametersUpdatePageName = WebProject.DataQuerier.CreateParameterCollection(
                        WebProject.DataQuerier.CreateParameter(@"@NewName", newName),
                        WebProject.DataQuerier.CreateParameter(@"@UniqueStoreID", Guid.NewGuid().ToString()),
                        WebProject.DataQuerier.CreateParameter(@"@OldName", Name)
                        );

                    querier.ExecuteNonQuery(sqlUpdatePageName, parametersUpdatePageName, new DataCacheInformation("ArticleStyle"));
                    Name = newName;
                }
            }
        }

        #region Clone methods
        public override object Clone()
        {
            WebArticleStyle result = new WebArticleStyle(WebProject);
            result.CopyFrom(this);
            return result;
        }
        #endregion Clone methods

        #region events
        public event Action<WebArticleStyle> Storing;
        #endregion events

        #region Properties
        public static string None { get { return "-"; } }
        public Styles.FieldDefinitions.WebStyleFieldDefinitionBase ExternEditStyleField
        {
            get
            {
                // Returns the first field definition flagged IsExternEditField, or null when there
                // is none.
                foreach (Styles.FieldDefinitions.WebStyleFieldDefinitionBase styleDefinition in FieldDefinitions)
                {
                    if (styleDefinition.IsExternEditField)
                    {
                        return styleDefinition;
                    }
                }
                return null;
            }
        }

        public string Excerpt { get { return string.Empty; } }
        #endregion Properties

        public override void CopyFrom(RuntimeBase.Code.Model.DBObjectBase source)
        {
            base.CopyFrom(source);
            // Copying an object onto itself is skipped, and a source of another type copies only
            // the base fields and leaves the origin as it was.
            if (source != this)
            {
                WebArticleStyle styleSource = source as WebArticleStyle;
                if (styleSource != null)
                {
                    this._loadedFrom = styleSource._loadedFrom;
                }
            }
        }

        private enum LoadOrigin
        {
            Database,
            Xml
        };
        /// <summary>
        /// Defaults to Database, the first enum member, so a newly built style is stored to the
        /// database.
        /// </summary>
        private LoadOrigin _loadedFrom;
    }
}
