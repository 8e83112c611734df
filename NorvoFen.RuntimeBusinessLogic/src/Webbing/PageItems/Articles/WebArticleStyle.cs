/*
 * Reads, writes, renames, deletes and copies one article style held as a row of the [ArticleStyle]
 * table, and moves it to and from XML. The private origin flag is set by loading and decides what
 * may follow. A style from the database may be saved in place, renamed or deleted. A style from
 * XML skips the table on a plain Store, and rename or delete then throw. Writes are skipped
 * entirely when the project is read-only.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Xml;
using NorvoFen.RuntimeBase.Images;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Webbing.Styles;
using NorvoFen.RuntimeBusinessLogic.Webbing.Styles.FieldDefinitions;
using Ralvenor.VoyagerLibrary.Data.Base;
using Ralvenor.VoyagerLibrary.Data.Caching;
using Ralvenor.VoyagerLibrary.Data.Common;
using MemoryStreamImageHolder = NorvoFen.RuntimeBusinessLogic.Webbing.Styles.MemoryStreamImageHolder;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Articles
{
   public class WebArticleStyle : WebStyleBase
   {
      #region enum LoadOrigin

      private enum LoadOrigin
      {
         Database,
         Xml
      }

      #endregion

      /// <summary>
      /// Defaults to Database (the enum's first member), so a newly built style is treated as
      /// database-backed until LoadFromXml runs.
      /// </summary>
      LoadOrigin _loadedFrom;

      #region public WebArticleStyle(WebProject webProject)

      public WebArticleStyle(WebProject webProject)
         : base(webProject)
      {
      }

      #endregion

      #region public static WebArticleStyle GetArticleStyleByName(WebProject webProject, string name, WebStyleLookupKind lookupKind)

      /// <summary>
      /// Reads the style of the given name from [ArticleStyle]; a Bubble lookup asks the next
      /// project of the bubble chain when this project has no row. The style is bound to the
      /// project asked first.
      /// </summary>
      public static WebArticleStyle GetArticleStyleByName(WebProject webProject, string name, WebStyleLookupKind lookupKind = WebStyleLookupKind.Bubble)
      {
         DataRow row = webProject.DataQuerier.ExecuteRow(@"SELECT * FROM [ArticleStyle] WHERE [Name]=@Style",
            webProject.DataQuerier.CreateParameterCollection(webProject.DataQuerier.CreateParameter("@Style", name)),
            new DataCacheInformation("ArticleStyle"));
         if (row == null)
         {
            // Only a Bubble lookup climbs the chain; any other kind stops at the first project
            // without a row, and a chain that runs out yields null.
            WebProject next = lookupKind == WebStyleLookupKind.Bubble ? webProject.GetNextWebProjectInBubbleChain() : null;
            return next == null ? null : GetArticleStyleByName(next, name, lookupKind);
         }
         // The style is bound to the project at the current recursion level, the one whose row was
         // found: with chain A to B and the row only in B, the result belongs to B.
         WebArticleStyle retval = new WebArticleStyle(webProject);
         retval.Load(row);
         return retval;
      }

      #endregion

      #region public static string None

      public static string None
      {
         get
         {
            return "-";
         }
      }

      #endregion

      #region public WebStyleFieldDefinitionBase ExternEditStyleField

      public WebStyleFieldDefinitionBase ExternEditStyleField
      {
         get
         {
            // Gives the first field definition flagged as the extern edit field, or null when none
            // is.
            return FieldDefinitions.FirstOrDefault(fieldDef => fieldDef.IsExternEditField);
         }
      }

      #endregion

      #region public string Excerpt

      public string Excerpt
      {
         get
         {
            return string.Empty;
         }
      }

      #endregion

      #region public override void Store(StoreInformation storeInformation)

      public override void Store(StoreInformation storeInformation)
      {
         if(WebProject.IsReadOnly == false)
         {
            base.Store(storeInformation);

            // An XML-loaded style gets only the base store and no table write; any other origin
            // value throws.
            if(_loadedFrom == LoadOrigin.Database)
            {
               Store(Name, storeInformation);
            }
            else if(_loadedFrom != LoadOrigin.Xml)
            {
               throw new Exception();
            }

            CheckEnsureNamesAdjusted();
         }
      }

      #endregion
      #region public void Store(string newName, StoreInformation storeInformation)

      public void Store(string newName, StoreInformation storeInformation)
      {
         if(WebProject.IsReadOnly == false)
         {
            if(_loadedFrom != LoadOrigin.Database)
            {
               throw new Exception();
            }

            using(IAdoNetUpdater updater = WebProject.DataQuerier.CreateUpdater())
            {
               // The query selects by the current name, and Name is only replaced afterwards, so
               // the row rewritten is the one stored under the old name.
               updater.Open(
                  new DataCacheInformation(new[] { "ArticleStyle" }),
                  string.Format(
                  @"SELECT *
						FROM [ArticleStyle] 
						WHERE [Name]='{0}'", (Name ?? string.Empty).Replace("'", "''")
                  ));

               Name = newName;

               DataRow dataRow = updater.CheckGetOrAddNewRow();

               Store(dataRow, storeInformation);

               // Rows are written only here, at the end of the using block, after every field has
               // been put into the row.
               updater.Update(IdentityControl.Renew);
            }

            CheckEnsureNamesAdjusted();
         }
      }

      #endregion
      #region protected override MemoryStreamImageHolder GetDefaultLargeImage()

      protected override MemoryStreamImageHolder GetDefaultLargeImage()
      {
         return new MemoryStreamImageHolder(ResourcesHolder.LargeStyleArticleImage);
      }

      #endregion

      #region public XmlDocument StoreToXml(StoreInformation storeInformation)

      public XmlDocument StoreToXml(StoreInformation storeInformation)
      {
         // The first row of the table serves as a template whose columns Store overwrites. When
         // this project has none, the widgets project's table is used instead.
         DataRow foundStyleDataRow =
            WebProject.DataQuerier.ExecuteRow(@"SELECT TOP 1 * FROM [ArticleStyle] ",
            new DataCacheInformation(new[] { "ArticleStyle" }));

         if(foundStyleDataRow == null)
         {
            foundStyleDataRow =
               WebProject.WidgetsWebProject.DataQuerier.ExecuteRow(@"SELECT TOP 1 * FROM [ArticleStyle] ",
                  new DataCacheInformation(new[] { "ArticleStyle" }));
         }

         DataRow dataRow = foundStyleDataRow;

         Store(dataRow, storeInformation);

         // The whole table containing the row is converted, not the single row.
         return ConvertTableToXml(dataRow.Table);
      }

      #endregion
      #region public void LoadFromXml(XmlDocument xml)

      public void LoadFromXml(XmlDocument xml)
      {
         // The origin is set even when the XML holds no rows. The fields then stay as they were,
         // but later Store calls no longer touch the table, and rename and delete throw.
         _loadedFrom = LoadOrigin.Xml;

         DataTable dataTable = ConvertXmlToTable(xml);

         if(dataTable != null &&
            dataTable.Rows.Count > 0)
         {
            // Only the first row is loaded; any further rows are ignored.
            Load(dataTable.Rows[0]);
         }
      }

      #endregion

      #region public override void Delete(StoreInformation storeInformation)

      public override void Delete(StoreInformation storeInformation)
      {
         if(WebProject.IsReadOnly == false)
         {
            if(_loadedFrom != LoadOrigin.Database)
            {
               throw new Exception();
            }

            // Base cleanup runs before the table row is removed by Name.
            base.Delete(storeInformation);

            WebProject.DataQuerier.ExecuteNonQuery(
               @"DELETE FROM [ArticleStyle] 
					WHERE [Name]=@Name",

               WebProject.DataQuerier.CreateParameterCollection(
                  WebProject.DataQuerier.CreateParameter("@Name", Name)),

               new DataCacheInformation(new[] { "ArticleStyle" }));
         }
      }

      #endregion

      #region public override object Clone(StoreInformation storeInformation, WebProject destinationProject)

      public override object Clone(StoreInformation storeInformation, WebProject destinationProject)
      {
         WebArticleStyle clone =
            new WebArticleStyle(destinationProject);

         clone.CopyFrom(this, storeInformation);

         // Copying happens while the clone is still tied to the destination project given to its
         // constructor; only then does ChangeWebProject run.
         clone.ChangeWebProject(destinationProject);

         return clone;
      }

      #endregion
      #region public override void CopyFrom(WebObjectBase source, StoreInformation storeInformation)

      public override void CopyFrom(WebObjectBase source, StoreInformation storeInformation)
      {
         base.CopyFrom(source, storeInformation);

         // Copying a style onto itself skips the origin copy, which would change nothing.
         if(source != this)
         {
            WebArticleStyle webArticleStyle = source as WebArticleStyle;

            if(webArticleStyle != null)
            {
               // The clone keeps the source's origin, so a clone of an XML-loaded style also skips
               // the table on Store.
               _loadedFrom = webArticleStyle._loadedFrom;
            }
         }
      }

      #endregion

   }
}
