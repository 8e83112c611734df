/*
 * Models an article style that is persisted either as a row of the ArticleStyle table or as an XML
 * snapshot of such a row. Where it was loaded from is kept in _loadedFrom, and that value decides
 * what Store, Store(newName) and Delete may do. Only database-loaded styles write to or delete
 * from the table. XML-loaded styles can be read and copied, but Store(newName) and Delete throw
 * for them. Clone and CopyFrom carry the origin along, so copies keep the same limits.
 */
using System;
using System.Data;
using System.Linq;
using System.Xml;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Base;
using Ralvenor.VoyagerLibrary.Data.Caching;
using Ralvenor.VoyagerLibrary.Data.Common;
using NorvoFen.LegacyRuntimeBase.App;
using NorvoFen.LegacyRuntimeBase.Images;
using NorvoFen.LegacyRuntimeBase.Sys;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Base;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Common;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles.FieldDefinitions;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Articles
{
	public class WebArticleStyle : WebStyleBase
	{
		private enum LoadOrigin
		{
			Database,
			Xml
		}

		/// <summary>
		/// Stays Database unless LoadFromXml runs or CopyFrom takes the value from another style.
		/// </summary>
		private LoadOrigin _loadedFrom = LoadOrigin.Database;

		public WebArticleStyle(WebProject webProject)
			:base(webProject)
		{

		}

		public static string None
		{
			get
			{
				return @"-";
			}
		}

		public WebStyleFieldDefinitionBase ExternEditStyleField
		{
			get
			{
				// Returns the first field definition flagged as the extern edit field, or null
				// when none is flagged.
				return this.FieldDefinitions.FirstOrDefault(fieldDef => fieldDef.IsExternEditField);
			}
		}

		public string Excerpt
		{
			get
			{
				return string.Empty;
			}
		}

		public override void Store(StoreInformation storeInformation)
		{
			if (WebProject.IsReadOnly)
			{
				return;
			}

			base.Store(storeInformation);

			// An XML-loaded style only runs base.Store and the name adjustment; nothing is written
			// to the ArticleStyle table.
			if (_loadedFrom == LoadOrigin.Database)
			{
				// Passing the current Name makes this an in-place save of the existing row, not a
				// rename.
				this.Store(Name, storeInformation);
			}
			else if (_loadedFrom == LoadOrigin.Xml)
			{
			}
			else
			{
				throw new Exception();
			}

			this.CheckEnsureNamesAdjusted();
		}

		public void Store(string newName, StoreInformation storeInformation)
		{
			if (WebProject.IsReadOnly)
			{
				return;
			}

			// Runs before the updater opens, so an XML-loaded style fails without touching the
			// table.
			if (_loadedFrom != LoadOrigin.Database)
			{
				throw new Exception();
			}

			using (IAdoNetUpdater updater = WebProject.DataQuerier.CreateUpdater())
			{
				// The row is looked up by the name it has before the rename, with quotes doubled
				// (A'B becomes 'A''B'). The existing row is found and updated, not duplicated.
				updater.Open(new DataCacheInformation("ArticleStyle"), string.Format(@"SELECT *
						FROM [ArticleStyle] 
						WHERE [Name]='{0}'", (Name ?? string.Empty).Replace(@"'", @"''")));

				// Name changes only after the SELECT text has been built, so the query still
				// matches the old row.
				Name = newName;
				DataRow row = updater.CheckGetOrAddNewRow();
				Store(row, storeInformation);
				updater.Update();
			}

			CheckEnsureNamesAdjusted();
		}

		protected override MemoryStreamImageHolder GetDefaultLargeImage()
		{
			return new MemoryStreamImageHolder(ResourcesHolder.Img_LargeStyleArticle);
		}

		public XmlDocument StoreToXml(StoreInformation storeInformation)
		{
			// Borrows the first ArticleStyle row of this project, or of the widgets project when
			// this one has none. Its columns are overwritten with this style's values and its
			// table is serialized.
			DataRow row = WebProject.DataQuerier.ExecuteRow("SELECT TOP 1 * FROM [ArticleStyle] ", new DataCacheInformation("ArticleStyle"));
			if (row == null)
			{
				row = WebProject.WidgetsWebProject.DataQuerier.ExecuteRow("SELECT TOP 1 * FROM [ArticleStyle] ", new DataCacheInformation("ArticleStyle"));
			}
			Store(row, storeInformation);
			return ConvertTableToXml(row.Table);
		}

		public void LoadFromXml(XmlDocument xml)
		{
			this._loadedFrom = LoadOrigin.Xml;
			DataTable tableHolder = ConvertXmlToTable(xml);
			// Only the first row of the converted table is loaded; empty or unconvertible XML
			// leaves the fields unchanged but still marks the origin as Xml.
			if (tableHolder != null && tableHolder.Rows.Count > 0)
			{
				Load(tableHolder.Rows[0]);
			}
		}

		public override void Delete(StoreInformation storeInformation)
		{
			if (WebProject.IsReadOnly)
			{
				return;
			}

			if (_loadedFrom != LoadOrigin.Database)
			{
				throw new Exception();
			}

			// The base delete runs first; the table row is then removed by Name through a query
			// parameter.
			base.Delete(storeInformation);

			string sqlCommand =
				@"DELETE FROM [ArticleStyle] 
					WHERE [Name]=@Name";
			WebProject.DataQuerier.ExecuteNonQuery(sqlCommand,
				WebProject.DataQuerier.CreateParameterCollection(
					WebProject.DataQuerier.CreateParameter("@Name", Name)),
				new DataCacheInformation("ArticleStyle"));
		}

		public override object Clone(StoreInformation storeInformation, WebProject destinationProject)
		{
			WebArticleStyle result = new WebArticleStyle(destinationProject);
			result.CopyFrom(this, storeInformation);
			// CopyFrom runs before ChangeWebProject, so the copied state is then moved to the
			// destination project.
			result.ChangeWebProject(destinationProject);
			return result;
		}

		public override void CopyFrom(WebObjectBase source, StoreInformation storeInformation)
		{
			base.CopyFrom(source, storeInformation);
			if (ReferenceEquals(source, this))
			{
				return;
			}

			WebArticleStyle sourceTyped = source as WebArticleStyle;
			if (sourceTyped != null)
			{
				// Carries the origin over, so a clone of an XML-loaded style still refuses
				// Store(newName) and Delete.
				this._loadedFrom = sourceTyped._loadedFrom;
			}
		}
	}

	public class WebArticleTypedCollection : WebObjectBaseCollection<WebArticle>
	{
		public WebArticleTypedCollection()
		{

		}

		public WebArticleTypedCollection(System.Collections.Generic.List<WebArticle> collection)
		{
			// A null or empty list leaves the collection empty.
			if (collection != null && collection.Count > 0)
			{
				this.AddRange(collection.ToArray());
			}
		}
	}
}
