/*
 * Keeps render-code cache items as rows of a [Caching] table in the web project's database.
 * StoreCodeCacheItem writes an item through an updater. GetObjectValueByMergedName reads one
 * stored value back, and the delete methods remove rows by type, page, page item, merged name or
 * version. Reset and Flush do nothing, so each call reaches the database at once. Every statement
 * passes DataCacheInformation("Caching") with the table's name. Each delete that takes a version
 * picks between two statements, one with a version filter and one without.
 */
using System;
using System.Data;
using Ralvenor.EnterpriseLibrary.Data;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects;
using System.Data.Common;
using Ralvenor.EnterpriseLibrary.Data.Base;
using Ralvenor.EnterpriseLibrary.Data.Common;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.Versioning;
using Ralvenor.EnterpriseLibrary.Data.Caching;

namespace NorvoFen.RuntimeBusinessLogic.Code.Rendering.Caching.Provider
{
	/// <summary>
	/// Holds no state of its own; the inherited WebProject and its DataQuerier are its only way to
	/// reach the database.
	/// </summary>
	internal class RenderCodeCacheOleDBQueryProvider : RenderCodeCacheQueryProviderBase
	{
		#region Constructors (1) 

		/// <summary>
		/// Initializes a new instance of the <see cref="RenderCodeCacheOleDBQueryProvider"/> class.
		/// </summary>
		/// <param name="webProject">The web project.</param>
		internal RenderCodeCacheOleDBQueryProvider(WebProject webProject) : base(webProject)
		{
		}

		#endregion Constructors

		#region Methods (12) 

		/// <summary>
		/// Resets this instance.
		/// </summary>
		internal override void Reset()
		{
		}

		/// <summary>
		/// Flushes this instance.
		/// </summary>
		internal override void Flush()
		{
		}

		/// <summary>
		/// Stores the code cache item.
		/// </summary>
		/// <param name="codeCacheItem">The code cache item.</param>
		internal override void StoreCodeCacheItem(RenderCodeCacheItem codeCacheItem)
		{
			// The using block disposes the updater even when Store or Update throws.
			using (IAdoNetUpdater provider = WebProject.DataQuerier.CreateUpdater())
			{
				// Each single quote is doubled to keep the name inside the SQL string literal, so
				// a'b becomes a''b. A null name concatenates as nothing, so the WHERE clause then
				// compares with ''.
				string mergedName = codeCacheItem.MergedName == null ? null : codeCacheItem.MergedName.Replace("'", "''");
				// Selects every column of the row with that merged name, so the row handed to
				// Store has all the columns it may set.
				provider.Open(new DataCacheInformation("Caching"), "SELECT * \r\n\t\t\t\t\t\tFROM [Caching] \r\n\t\t\t\t\t\tWHERE [MergedName]='" + mergedName + "'");
				DataRow row = provider.CheckGetOrAddNewRow();
				// The item writes its own fields into the row; this method only supplies the row
				// and saves it.
				codeCacheItem.Store(row);
				// Writes the filled row back before the using block disposes the updater.
				provider.Update(IdentityControl.No);
			}
		}

		/// <summary>
		/// Gets the object value by merged name.
		/// </summary>
		/// <param name="mergedName">Name of the merged.</param>
		/// <returns></returns>
		internal override object GetObjectValueByMergedName(string mergedName)
		{
			// Here the name is bound as the @Name parameter, so it needs no quote doubling.
			string sql = @"SELECT [ObjectValue]
				FROM [Caching] 
				WHERE [MergedName]=@Name";

			IAdoNetParameterCollection paramCollection = WebProject.DataQuerier.CreateParameterCollection(WebProject.DataQuerier.CreateParameter("@Name", mergedName));
			// The ObjectValue column is returned as a plain object with no cast; callers convert
			// it.
			object item = WebProject.DataQuerier.ExecuteValue(sql, paramCollection, new DataCacheInformation("Caching"));

			return item;
		}

		/// <summary>
		/// Deletes all.
		/// </summary>
		internal override void DeleteAll()
		{
			// No WHERE clause, so every row of the table is removed.
			WebProject.DataQuerier.ExecuteNonQuery(@"DELETE 
				FROM [Caching]", new DataCacheInformation("Caching"));
		}

		/// <summary>
		/// Deletes the by type and page item ID.
		/// </summary>
		/// <param name="type">The type.</param>
		/// <param name="pageItemID">The page item ID.</param>
		/// <param name="version">The version.</param>
		internal override void DeleteByTypeAndPageItemID(RenderCodeCacheItemType type, int pageItemID, VersioningVersion version)
		{
			// AllVersions and a version of 0 both drop the version filter. For example, version 0
			// with page item 5 deletes that type's rows for item 5 in every version, while version
			// 2 deletes only the rows whose Version is 2.
			if (version == VersioningVersion.AllVersions || version == 0)
			{
				string sql = @"DELETE 
					FROM [Caching] 
					WHERE [Type]=@Type AND [PageItemID]=@ID";
				// The enum type goes to the database as its int value.
				IAdoNetParameterCollection paramCollection = WebProject.DataQuerier.CreateParameterCollection(WebProject.DataQuerier.CreateParameter("@Type", (int)type), WebProject.DataQuerier.CreateParameter("@ID", pageItemID));
				WebProject.DataQuerier.ExecuteNonQuery(sql, paramCollection, new DataCacheInformation("Caching"));
			}
			else
			{
				string sql = @"DELETE 
					FROM [Caching] 
					WHERE [Type]=@Type AND [PageItemID]=@ID AND [Version]=@Version";
				// The version is cast to int to match the Version column.
				IAdoNetParameterCollection paramCollection = WebProject.DataQuerier.CreateParameterCollection(WebProject.DataQuerier.CreateParameter("@Type", (int)type), WebProject.DataQuerier.CreateParameter("@ID", pageItemID), WebProject.DataQuerier.CreateParameter("@Version", (int)version));
				WebProject.DataQuerier.ExecuteNonQuery(sql, paramCollection, new DataCacheInformation("Caching"));
			}
		}

		/// <summary>
		/// Deletes the by type.
		/// </summary>
		/// <param name="type">The type.</param>
		/// <param name="version">The version.</param>
		internal override void DeleteByType(RenderCodeCacheItemType type, VersioningVersion version)
		{
			// Same version rule as DeleteByTypeAndPageItemID: AllVersions or 0 deletes every row
			// of the type.
			if (version == VersioningVersion.AllVersions || version == 0)
			{
				string sql = @"DELETE 
					FROM [Caching] 
					WHERE [Type]=@Type";
				IAdoNetParameterCollection paramCollection = WebProject.DataQuerier.CreateParameterCollection(WebProject.DataQuerier.CreateParameter("@Type", (int)type));
				WebProject.DataQuerier.ExecuteNonQuery(sql, paramCollection, new DataCacheInformation("Caching"));
			}
			else
			{
				string sql = @"DELETE 
					FROM [Caching] 
					WHERE [Type]=@Type AND [Version]=@Version";
				IAdoNetParameterCollection paramCollection = WebProject.DataQuerier.CreateParameterCollection(WebProject.DataQuerier.CreateParameter("@Type", (int)type), WebProject.DataQuerier.CreateParameter("@Version", (int)version));
				WebProject.DataQuerier.ExecuteNonQuery(sql, paramCollection, new DataCacheInformation("Caching"));
			}
		}

		/// <summary>
		/// Deletes the by merged name.
		/// </summary>
		/// <param name="mergedName">Name of the merged.</param>
		internal override void DeleteByMergedName(string mergedName)
		{
			// Exact match on merged name, bound as a parameter; every row with that name is
			// removed.
			string sql = @"DELETE 
				FROM [Caching] 
				WHERE [MergedName]=@Name";
			IAdoNetParameterCollection paramCollection = WebProject.DataQuerier.CreateParameterCollection(WebProject.DataQuerier.CreateParameter("@Name", mergedName));
			WebProject.DataQuerier.ExecuteNonQuery(sql, paramCollection, new DataCacheInformation("Caching"));
		}

		/// <summary>
		/// Deletes the merged name by type and page ID.
		/// </summary>
		/// <param name="type">The type.</param>
		/// <param name="pageID">The page ID.</param>
		/// <param name="version">The version.</param>
		internal override void DeleteByTypeAndPageID(RenderCodeCacheItemType type, int pageID, VersioningVersion version)
		{
			// Filters on PageID, not PageItemID; AllVersions or 0 again skips the version filter.
			if (version == VersioningVersion.AllVersions || version == 0)
			{
				string sql = @"DELETE 
					FROM [Caching] 
					WHERE [Type]=@Type AND [PageID]=@ID";
				IAdoNetParameterCollection paramCollection = WebProject.DataQuerier.CreateParameterCollection(WebProject.DataQuerier.CreateParameter("@Type", (int)type), WebProject.DataQuerier.CreateParameter("@ID", pageID));
				WebProject.DataQuerier.ExecuteNonQuery(sql, paramCollection, new DataCacheInformation("Caching"));
			}
			else
			{
				string sql = @"DELETE 
					FROM [Caching] 
					WHERE [Type]=@Type AND [PageID]=@ID AND [Version]=@Version";
				IAdoNetParameterCollection paramCollection = WebProject.DataQuerier.CreateParameterCollection(WebProject.DataQuerier.CreateParameter("@Type", (int)type), WebProject.DataQuerier.CreateParameter("@ID", pageID), WebProject.DataQuerier.CreateParameter("@Version", (int)version));
				WebProject.DataQuerier.ExecuteNonQuery(sql, paramCollection, new DataCacheInformation("Caching"));
			}
		}

		/// <summary>
		/// Deletes the by type and type and page ID.
		/// </summary>
		/// <param name="type1">The type1.</param>
		/// <param name="type2">The type2.</param>
		/// <param name="pageID">The page ID.</param>
		/// <param name="version">The version.</param>
		internal override void DeleteByTypeAndTypeAndPageID(RenderCodeCacheItemType type1, RenderCodeCacheItemType type2, int pageID, VersioningVersion version)
		{
			if (version == VersioningVersion.AllVersions || version == 0)
			{
				// The parentheses keep the OR to the two types so the PageID test applies to both;
				// without them, type1 rows on every page would be deleted.
				string sql = @"DELETE 
					FROM [Caching] 
					WHERE ([Type]=@Type1 OR [Type]=@Type2) AND [PageID]=@ID";
				IAdoNetParameterCollection paramCollection = WebProject.DataQuerier.CreateParameterCollection(WebProject.DataQuerier.CreateParameter("@Type1", (int)type1), WebProject.DataQuerier.CreateParameter("@Type2", (int)type2), WebProject.DataQuerier.CreateParameter("@ID", pageID));
				WebProject.DataQuerier.ExecuteNonQuery(sql, paramCollection, new DataCacheInformation("Caching"));
			}
			else
			{
				// Same grouping as above, with the Version test also applied to both types.
				string sql = @"DELETE 
					FROM [Caching] 
					WHERE ([Type]=@Type1 OR [Type]=@Type2) AND [PageID]=@ID AND [Version]=@Version";
				IAdoNetParameterCollection paramCollection = WebProject.DataQuerier.CreateParameterCollection(WebProject.DataQuerier.CreateParameter("@Type1", (int)type1), WebProject.DataQuerier.CreateParameter("@Type2", (int)type2), WebProject.DataQuerier.CreateParameter("@ID", pageID), WebProject.DataQuerier.CreateParameter("@Version", (int)version));
				WebProject.DataQuerier.ExecuteNonQuery(sql, paramCollection, new DataCacheInformation("Caching"));
			}
		}

		#endregion Methods
	}
}
