/*
 * Keeps the render code cache in a database table named Caching, reached through the web project's
 * DataQuerier. Items are written through an updater opened on the rows matching their merged name,
 * a single ObjectValue is read back by merged name, and rows are removed in bulk, by merged name,
 * or by type combined with a page item ID, a page ID or a second type. All the filtered delete
 * methods build their filters the same way. A Version filter is added only when the requested
 * version is neither AllVersions nor None. The flavor filter is left out for OutputFlavor.All, and
 * otherwise one statement runs for each of the Preview and Output bits that is set. The class
 * keeps no fields of its own, so every call works only through the WebProject held by the base
 * class.
 */
namespace NorvoFen.RuntimeBusinessLogic.Rendering.Caching.Provider
{
	using System;
	using System.Data;
	using System.Data.Common;
	using System.Globalization;

	using Ralvenor.VoyagerLibrary.Data;
	using Ralvenor.VoyagerLibrary.Data.Base;
	using Ralvenor.VoyagerLibrary.Data.Caching;
	using Ralvenor.VoyagerLibrary.Data.Common;

	using NorvoFen.RuntimeBusinessLogic.Properties;
	using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
	using NorvoFen.RuntimeBusinessLogic.Webbing.OperationalAspects.Versioning;
	using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

	/// <summary>
	/// Database-backed cache provider. Each operation runs its own statement against the Caching
	/// table, and each statement is given a fresh DataCacheInformation naming that table.
	/// </summary>
	internal class RenderCodeCacheOleDBQueryProvider : RenderCodeCacheQueryProviderBase
	{
		internal RenderCodeCacheOleDBQueryProvider(WebProject webProject)
			: base(webProject) { }

		/// <summary>
		/// Nothing is held in memory by this class, so there is nothing to reset and the call does
		/// nothing.
		/// </summary>
		internal override void Reset() { }

		/// <summary>
		/// Every store and delete is applied directly by its own statement, so there is nothing
		/// pending to flush and the call does nothing.
		/// </summary>
		internal override void Flush() { }

		/// <summary>
		/// Writes one cache item into the Caching table, keyed by its MergedName. The steps run in
		/// a fixed order: open the matching rows, get a row, let the item fill it, then push the
		/// change.
		/// </summary>
		internal override void StoreCodeCacheItem(RenderCodeCacheItem codeCacheItem)
		{
			// Only items whose IsEmpty is true are accepted. Any other item is rejected with an
			// ArgumentException naming the codeCacheItem parameter, before the database is
			// touched.
			if (!codeCacheItem.IsEmpty)
			{
				throw new ArgumentException(Resources.RenderCodeCacheDataTableQueryProvider_StoreCodeCacheItem_Code_cache_item_must_be_empty__but_is_not_, "codeCacheItem");
			}

			// The updater is disposed by the using block, so Open, Store and Update all have to
			// happen inside it.
			using (var updater = this.WebProject.DataQuerier.CreateUpdater())
			{
				// The merged name is placed into the SQL as a quoted literal rather than a
				// parameter. Each single quote is therefore doubled first, so a name a'b becomes
				// 'a''b'. A null name becomes the empty string and selects rows whose MergedName
				// is empty.
				updater.Open(new DataCacheInformation("Caching"), string.Format(CultureInfo.CurrentCulture, @"SELECT * 
						FROM [Caching] 
						WHERE [MergedName]='{0}'",
					(codeCacheItem.MergedName ?? string.Empty).Replace("'", "''")));

				// The row handed to Store comes from the result the updater just opened for this
				// merged name, so the item's values land in the Caching table's schema.
				DataRow row = updater.CheckGetOrAddNewRow();
				codeCacheItem.Store(row);
				// Update sends the filled row back through the same updater. Without this call the
				// values written by Store would only exist in the local row and be discarded when
				// the updater is disposed.
				updater.Update(IdentityControl.ReturnFirstRowOnInserted);
			}
		}

		internal override object GetObjectValueByMergedName(string mergedName)
		{
			IAdoNetQuerier querier = this.WebProject.DataQuerier;
			string commandString = @"SELECT [ObjectValue]
					FROM [Caching] 
					WHERE [MergedName]=@Name"; ;
			// The querier is cast to IAdoNetParameterCreator to create the parameter, and the
			// result is wrapped in a collection built by the same querier.
			IAdoNetParameterCollection parameterCollection = this.WebProject.DataQuerier.CreateParameterCollection
			(
				((IAdoNetParameterCreator)this.WebProject.DataQuerier).CreateParameter("@Name", mergedName)
			);
			DataCacheInformation dataCacheInformation = new DataCacheInformation("Caching");

			object value = querier.ExecuteValue(commandString, parameterCollection, dataCacheInformation);
			return value;
		}

		/// <summary>
		/// Removes every row of the Caching table with no filter. Type, page, version and flavor
		/// are ignored here.
		/// </summary>
		internal override void DeleteAll()
		{
			this.WebProject.DataQuerier.ExecuteNonQuery
			(@"DELETE 
				FROM [Caching]", 
				new DataCacheInformation("Caching")
			);
		}

		internal override void DeleteByTypeAndPageItemID(RenderCodeCacheItemType type, int pageItemID, OutputInformation outputInformation)
		{
			// AllVersions and None are both treated as "any version": no Version condition is
			// added, so rows of every version are deleted.
			if (outputInformation.VersioningVersion == VersioningVersion.AllVersions || outputInformation.VersioningVersion == VersioningVersion.None)
			{
				// With OutputFlavor.All the flavor column is ignored entirely, and one statement
				// covers rows of every flavor.
				if (outputInformation.OutputFlavor == OutputFlavor.All)
				{
				this.WebProject.DataQuerier.ExecuteNonQuery
				(
					@"DELETE 
						FROM [Caching] 
						WHERE [Type]=@Type AND [PageItemID]=@ID",
					this.WebProject.DataQuerier.CreateParameterCollection
					(
						((IAdoNetParameterCreator)this.WebProject.DataQuerier).CreateParameter("@Type", (int)type),
						((IAdoNetParameterCreator)this.WebProject.DataQuerier).CreateParameter("@ID", pageItemID)
					),
					new DataCacheInformation("Caching")
				);
				}
				else
				{
					// Flavors are tested bit by bit. The Preview bit produces a delete that passes
					// the single Preview value as @Flavor, never the combined flavor, so rows are
					// matched against exactly one flavor value per statement.
					if ((outputInformation.OutputFlavor & OutputFlavor.Preview) != 0)
					{
					this.WebProject.DataQuerier.ExecuteNonQuery
					(
						@"DELETE 
							FROM [Caching] 
							WHERE [Type]=@Type AND [PageItemID]=@ID AND [OutputFlavor]=@Flavor",
						this.WebProject.DataQuerier.CreateParameterCollection
						(
							((IAdoNetParameterCreator)this.WebProject.DataQuerier).CreateParameter("@Type", (int)type),
							((IAdoNetParameterCreator)this.WebProject.DataQuerier).CreateParameter("@ID", pageItemID),
					((IAdoNetParameterCreator)this.WebProject.DataQuerier).CreateParameter("@Flavor", (int)OutputFlavor.Preview)
						),
						new DataCacheInformation("Caching")
					);
					}
					// Tested independently of the Preview check, so a flavor carrying both bits
					// runs both statements in turn.
					if ((outputInformation.OutputFlavor & OutputFlavor.Output) != 0)
					{
					this.WebProject.DataQuerier.ExecuteNonQuery
					(
						@"DELETE 
							FROM [Caching] 
							WHERE [Type]=@Type AND [PageItemID]=@ID AND [OutputFlavor]=@Flavor",
						this.WebProject.DataQuerier.CreateParameterCollection
						(
							((IAdoNetParameterCreator)this.WebProject.DataQuerier).CreateParameter("@Type", (int)type),
							((IAdoNetParameterCreator)this.WebProject.DataQuerier).CreateParameter("@ID", pageItemID),
					((IAdoNetParameterCreator)this.WebProject.DataQuerier).CreateParameter("@Flavor", (int)OutputFlavor.Output)
						),
						new DataCacheInformation("Caching")
					);
					}
				}
			}
			else
			{
				// From here on the version is a specific one. Its integer value is bound as
				// @Version and only rows stored with that exact version are removed.
				if (outputInformation.OutputFlavor == OutputFlavor.All)
				{
				this.WebProject.DataQuerier.ExecuteNonQuery
				(
					@"DELETE 
						FROM [Caching] 
						WHERE [Type]=@Type AND [PageItemID]=@ID AND [Version]=@Version",
					this.WebProject.DataQuerier.CreateParameterCollection
					(
						((IAdoNetParameterCreator)this.WebProject.DataQuerier).CreateParameter("@Type", (int)type),
						((IAdoNetParameterCreator)this.WebProject.DataQuerier).CreateParameter("@ID", pageItemID),
						((IAdoNetParameterCreator)this.WebProject.DataQuerier).CreateParameter("@Version", (int)outputInformation.VersioningVersion)
					),
					new DataCacheInformation("Caching")
				);
				}
				else
				{
					// Same per-bit split as the unversioned branch, now with the extra Version
					// condition in each statement.
					if ((outputInformation.OutputFlavor & OutputFlavor.Preview) != 0)
					{
					this.WebProject.DataQuerier.ExecuteNonQuery
					(
						@"DELETE 
							FROM [Caching] 
							WHERE [Type]=@Type AND [PageItemID]=@ID AND [Version]=@Version AND [OutputFlavor]=@Flavor",
						this.WebProject.DataQuerier.CreateParameterCollection
						(
							((IAdoNetParameterCreator)this.WebProject.DataQuerier).CreateParameter("@Type", (int)type),
							((IAdoNetParameterCreator)this.WebProject.DataQuerier).CreateParameter("@ID", pageItemID),
							((IAdoNetParameterCreator)this.WebProject.DataQuerier).CreateParameter("@Version", (int)outputInformation.VersioningVersion),
					((IAdoNetParameterCreator)this.WebProject.DataQuerier).CreateParameter("@Flavor", (int)OutputFlavor.Preview)
						),
						new DataCacheInformation("Caching")
					);
					}
					if ((outputInformation.OutputFlavor & OutputFlavor.Output) != 0)
					{
					this.WebProject.DataQuerier.ExecuteNonQuery
					(
						@"DELETE 
							FROM [Caching] 
							WHERE [Type]=@Type AND [PageItemID]=@ID AND [Version]=@Version AND [OutputFlavor]=@Flavor",
						this.WebProject.DataQuerier.CreateParameterCollection
						(
							((IAdoNetParameterCreator)this.WebProject.DataQuerier).CreateParameter("@Type", (int)type),
							((IAdoNetParameterCreator)this.WebProject.DataQuerier).CreateParameter("@ID", pageItemID),
							((IAdoNetParameterCreator)this.WebProject.DataQuerier).CreateParameter("@Version", (int)outputInformation.VersioningVersion),
					((IAdoNetParameterCreator)this.WebProject.DataQuerier).CreateParameter("@Flavor", (int)OutputFlavor.Output)
						),
						new DataCacheInformation("Caching")
					);
					}
				}
			}
		}

		/// <summary>
		/// Deletes cache rows of one type across all pages. It uses the same version and flavor
		/// rules as DeleteByTypeAndPageItemID but has no page condition. With AllVersions and
		/// OutputFlavor.All, every row of the type goes in one statement.
		/// </summary>
		internal override void DeleteByType(RenderCodeCacheItemType type, OutputInformation outputInformation)
		{
			if (outputInformation.VersioningVersion == VersioningVersion.AllVersions || outputInformation.VersioningVersion == VersioningVersion.None)
			{
				if (outputInformation.OutputFlavor == OutputFlavor.All)
				{
				this.WebProject.DataQuerier.ExecuteNonQuery
				(
					@"DELETE 
						FROM [Caching] 
						WHERE [Type]=@Type",
					this.WebProject.DataQuerier.CreateParameterCollection
					(
						((IAdoNetParameterCreator)this.WebProject.DataQuerier).CreateParameter("@Type", (int)type)
					),
					new DataCacheInformation("Caching")
				);
				}
				else
				{
					// Only the Preview value is bound here, so rows with other flavors of this
					// type are kept.
					if ((outputInformation.OutputFlavor & OutputFlavor.Preview) != 0)
					{
					this.WebProject.DataQuerier.ExecuteNonQuery
					(
						@"DELETE 
							FROM [Caching] 
							WHERE [Type]=@Type AND [OutputFlavor]=@Flavor",
						this.WebProject.DataQuerier.CreateParameterCollection
						(
							((IAdoNetParameterCreator)this.WebProject.DataQuerier).CreateParameter("@Type", (int)type),
					((IAdoNetParameterCreator)this.WebProject.DataQuerier).CreateParameter("@Flavor", (int)OutputFlavor.Preview)
						),
						new DataCacheInformation("Caching")
					);
					}
					// Checked separately from Preview, so both bits set gives two delete
					// statements of this type.
					if ((outputInformation.OutputFlavor & OutputFlavor.Output) != 0)
					{
					this.WebProject.DataQuerier.ExecuteNonQuery
					(
						@"DELETE 
							FROM [Caching] 
							WHERE [Type]=@Type AND [OutputFlavor]=@Flavor",
						this.WebProject.DataQuerier.CreateParameterCollection
						(
							((IAdoNetParameterCreator)this.WebProject.DataQuerier).CreateParameter("@Type", (int)type),
					((IAdoNetParameterCreator)this.WebProject.DataQuerier).CreateParameter("@Flavor", (int)OutputFlavor.Output)
						),
						new DataCacheInformation("Caching")
					);
					}
				}
			}
			else
			{
				// A specific version narrows the delete to rows whose Version column equals its
				// integer value.
				if (outputInformation.OutputFlavor == OutputFlavor.All)
				{
				this.WebProject.DataQuerier.ExecuteNonQuery
				(
					@"DELETE 
						FROM [Caching] 
						WHERE [Type]=@Type AND [Version]=@Version",
					this.WebProject.DataQuerier.CreateParameterCollection
					(
						((IAdoNetParameterCreator)this.WebProject.DataQuerier).CreateParameter("@Type", (int)type),
						((IAdoNetParameterCreator)this.WebProject.DataQuerier).CreateParameter("@Version", (int)outputInformation.VersioningVersion)
					),
					new DataCacheInformation("Caching")
				);
				}
				else
				{
					// Each set flavor bit gives its own statement combining Type, Version and that
					// single flavor.
					if ((outputInformation.OutputFlavor & OutputFlavor.Preview) != 0)
					{
					this.WebProject.DataQuerier.ExecuteNonQuery
					(
						@"DELETE 
							FROM [Caching] 
							WHERE [Type]=@Type AND [Version]=@Version AND [OutputFlavor]=@Flavor",
						this.WebProject.DataQuerier.CreateParameterCollection
						(
							((IAdoNetParameterCreator)this.WebProject.DataQuerier).CreateParameter("@Type", (int)type),
							((IAdoNetParameterCreator)this.WebProject.DataQuerier).CreateParameter("@Version", (int)outputInformation.VersioningVersion),
					((IAdoNetParameterCreator)this.WebProject.DataQuerier).CreateParameter("@Flavor", (int)OutputFlavor.Preview)
						),
						new DataCacheInformation("Caching")
					);
					}
					if ((outputInformation.OutputFlavor & OutputFlavor.Output) != 0)
					{
					this.WebProject.DataQuerier.ExecuteNonQuery
					(
						@"DELETE 
							FROM [Caching] 
							WHERE [Type]=@Type AND [Version]=@Version AND [OutputFlavor]=@Flavor",
						this.WebProject.DataQuerier.CreateParameterCollection
						(
							((IAdoNetParameterCreator)this.WebProject.DataQuerier).CreateParameter("@Type", (int)type),
							((IAdoNetParameterCreator)this.WebProject.DataQuerier).CreateParameter("@Version", (int)outputInformation.VersioningVersion),
					((IAdoNetParameterCreator)this.WebProject.DataQuerier).CreateParameter("@Flavor", (int)OutputFlavor.Output)
						),
						new DataCacheInformation("Caching")
					);
					}
				}
			}
		}

		internal override void DeleteByMergedName(string mergedName)
		{
			this.WebProject.DataQuerier.ExecuteNonQuery
			(
				@"DELETE 
					FROM [Caching] 
					WHERE [MergedName]=@Name",
				this.WebProject.DataQuerier.CreateParameterCollection
				(
					((IAdoNetParameterCreator)this.WebProject.DataQuerier).CreateParameter("@Name", mergedName)
				),
				new DataCacheInformation("Caching")
			);
		}

		internal override void DeleteByTypeAndPageID(RenderCodeCacheItemType type, int pageID, OutputInformation outputInformation)
		{
			if (outputInformation.VersioningVersion == VersioningVersion.AllVersions || outputInformation.VersioningVersion == VersioningVersion.None)
			{
				if (outputInformation.OutputFlavor == OutputFlavor.All)
				{
				this.WebProject.DataQuerier.ExecuteNonQuery
				(
					@"DELETE 
						FROM [Caching] 
						WHERE [Type]=@Type AND [PageID]=@ID",
					this.WebProject.DataQuerier.CreateParameterCollection
					(
						((IAdoNetParameterCreator)this.WebProject.DataQuerier).CreateParameter("@Type", (int)type),
						((IAdoNetParameterCreator)this.WebProject.DataQuerier).CreateParameter("@ID", pageID)
					),
					new DataCacheInformation("Caching")
				);
				}
				else
				{
					// The Preview bit leads to a delete restricted to the Preview flavor value for
					// this type and page.
					if ((outputInformation.OutputFlavor & OutputFlavor.Preview) != 0)
					{
					this.WebProject.DataQuerier.ExecuteNonQuery
					(
						@"DELETE 
							FROM [Caching] 
							WHERE [Type]=@Type AND [PageID]=@ID AND [OutputFlavor]=@Flavor",
						this.WebProject.DataQuerier.CreateParameterCollection
						(
							((IAdoNetParameterCreator)this.WebProject.DataQuerier).CreateParameter("@Type", (int)type),
							((IAdoNetParameterCreator)this.WebProject.DataQuerier).CreateParameter("@ID", pageID),
					((IAdoNetParameterCreator)this.WebProject.DataQuerier).CreateParameter("@Flavor", (int)OutputFlavor.Preview)
						),
						new DataCacheInformation("Caching")
					);
					}
					// An independent check, so Preview and Output both set (but not equal to All)
					// cause two statements.
					if ((outputInformation.OutputFlavor & OutputFlavor.Output) != 0)
					{
					this.WebProject.DataQuerier.ExecuteNonQuery
					(
						@"DELETE 
							FROM [Caching] 
							WHERE [Type]=@Type AND [PageID]=@ID AND [OutputFlavor]=@Flavor",
						this.WebProject.DataQuerier.CreateParameterCollection
						(
							((IAdoNetParameterCreator)this.WebProject.DataQuerier).CreateParameter("@Type", (int)type),
							((IAdoNetParameterCreator)this.WebProject.DataQuerier).CreateParameter("@ID", pageID),
					((IAdoNetParameterCreator)this.WebProject.DataQuerier).CreateParameter("@Flavor", (int)OutputFlavor.Output)
						),
						new DataCacheInformation("Caching")
					);
					}
				}
			}
			else
			{
				// A specific version adds the Version condition. With OutputFlavor.All it is the
				// only extra filter beyond type and page.
				if (outputInformation.OutputFlavor == OutputFlavor.All)
				{
				this.WebProject.DataQuerier.ExecuteNonQuery
				(
					@"DELETE 
						FROM [Caching] 
						WHERE [Type]=@Type AND [PageID]=@ID AND [Version]=@Version",
					this.WebProject.DataQuerier.CreateParameterCollection
					(
						((IAdoNetParameterCreator)this.WebProject.DataQuerier).CreateParameter("@Type", (int)type),
						((IAdoNetParameterCreator)this.WebProject.DataQuerier).CreateParameter("@ID", pageID),
						((IAdoNetParameterCreator)this.WebProject.DataQuerier).CreateParameter("@Version", (int)outputInformation.VersioningVersion)
					),
					new DataCacheInformation("Caching")
				);
				}
				else
				{
					// Per-bit deletes for a specific version: Type, PageID, Version and one flavor
					// value per statement.
					if ((outputInformation.OutputFlavor & OutputFlavor.Preview) != 0)
					{
					this.WebProject.DataQuerier.ExecuteNonQuery
					(
						@"DELETE 
							FROM [Caching] 
							WHERE [Type]=@Type AND [PageID]=@ID AND [Version]=@Version AND [OutputFlavor]=@Flavor",
						this.WebProject.DataQuerier.CreateParameterCollection
						(
							((IAdoNetParameterCreator)this.WebProject.DataQuerier).CreateParameter("@Type", (int)type),
							((IAdoNetParameterCreator)this.WebProject.DataQuerier).CreateParameter("@ID", pageID),
							((IAdoNetParameterCreator)this.WebProject.DataQuerier).CreateParameter("@Version", (int)outputInformation.VersioningVersion),
					((IAdoNetParameterCreator)this.WebProject.DataQuerier).CreateParameter("@Flavor", (int)OutputFlavor.Preview)
						),
						new DataCacheInformation("Caching")
					);
					}
					if ((outputInformation.OutputFlavor & OutputFlavor.Output) != 0)
					{
					this.WebProject.DataQuerier.ExecuteNonQuery
					(
						@"DELETE 
							FROM [Caching] 
							WHERE [Type]=@Type AND [PageID]=@ID AND [Version]=@Version AND [OutputFlavor]=@Flavor",
						this.WebProject.DataQuerier.CreateParameterCollection
						(
							((IAdoNetParameterCreator)this.WebProject.DataQuerier).CreateParameter("@Type", (int)type),
							((IAdoNetParameterCreator)this.WebProject.DataQuerier).CreateParameter("@ID", pageID),
							((IAdoNetParameterCreator)this.WebProject.DataQuerier).CreateParameter("@Version", (int)outputInformation.VersioningVersion),
					((IAdoNetParameterCreator)this.WebProject.DataQuerier).CreateParameter("@Flavor", (int)OutputFlavor.Output)
						),
						new DataCacheInformation("Caching")
					);
					}
				}
			}
		}

		/// <summary>
		/// Deletes rows of either of two types for one page. It uses the same version and flavor
		/// rules as the other filtered deletes. Passing the same type twice behaves like a
		/// single-type delete by PageID.
		/// </summary>
		internal override void DeleteByTypeAndTypeAndPageID(RenderCodeCacheItemType type1, RenderCodeCacheItemType type2, int pageID, OutputInformation outputInformation)
		{
			if (outputInformation.VersioningVersion == VersioningVersion.AllVersions || outputInformation.VersioningVersion == VersioningVersion.None)
			{
				if (outputInformation.OutputFlavor == OutputFlavor.All)
				{
				// The OR is wrapped in parentheses because AND binds tighter than OR in SQL.
				// Without them the PageID (and later Version and flavor) conditions would apply
				// only to the second type, and every row of the first type would be deleted.
				this.WebProject.DataQuerier.ExecuteNonQuery
				(
					@"DELETE 
						FROM [Caching] 
						WHERE ([Type]=@Type1 OR [Type]=@Type2) AND [PageID]=@ID",
					this.WebProject.DataQuerier.CreateParameterCollection
					(
						((IAdoNetParameterCreator)this.WebProject.DataQuerier).CreateParameter("@Type1", (int)type1),
						((IAdoNetParameterCreator)this.WebProject.DataQuerier).CreateParameter("@Type2", (int)type2),
						((IAdoNetParameterCreator)this.WebProject.DataQuerier).CreateParameter("@ID", pageID)
					),
					new DataCacheInformation("Caching")
				);
				}
				else
				{
					// The Preview bit gives a delete for both types, limited to this page and the
					// Preview flavor value.
					if ((outputInformation.OutputFlavor & OutputFlavor.Preview) != 0)
					{
					this.WebProject.DataQuerier.ExecuteNonQuery
					(
						@"DELETE 
							FROM [Caching] 
							WHERE ([Type]=@Type1 OR [Type]=@Type2) AND [PageID]=@ID AND [OutputFlavor]=@Flavor",
						this.WebProject.DataQuerier.CreateParameterCollection
						(
							((IAdoNetParameterCreator)this.WebProject.DataQuerier).CreateParameter("@Type1", (int)type1),
							((IAdoNetParameterCreator)this.WebProject.DataQuerier).CreateParameter("@Type2", (int)type2),
							((IAdoNetParameterCreator)this.WebProject.DataQuerier).CreateParameter("@ID", pageID),
					((IAdoNetParameterCreator)this.WebProject.DataQuerier).CreateParameter("@Flavor", (int)OutputFlavor.Preview)
						),
						new DataCacheInformation("Caching")
					);
					}
					// Checked separately, so both flavor bits produce two statements, each
					// covering both types.
					if ((outputInformation.OutputFlavor & OutputFlavor.Output) != 0)
					{
					this.WebProject.DataQuerier.ExecuteNonQuery
					(
						@"DELETE 
							FROM [Caching] 
							WHERE ([Type]=@Type1 OR [Type]=@Type2) AND [PageID]=@ID AND [OutputFlavor]=@Flavor",
						this.WebProject.DataQuerier.CreateParameterCollection
						(
							((IAdoNetParameterCreator)this.WebProject.DataQuerier).CreateParameter("@Type1", (int)type1),
							((IAdoNetParameterCreator)this.WebProject.DataQuerier).CreateParameter("@Type2", (int)type2),
							((IAdoNetParameterCreator)this.WebProject.DataQuerier).CreateParameter("@ID", pageID),
					((IAdoNetParameterCreator)this.WebProject.DataQuerier).CreateParameter("@Flavor", (int)OutputFlavor.Output)
						),
						new DataCacheInformation("Caching")
					);
					}
				}
			}
			else
			{
				// A specific version keeps the parenthesised type pair and adds the Version
				// condition alongside the page filter.
				if (outputInformation.OutputFlavor == OutputFlavor.All)
				{
				this.WebProject.DataQuerier.ExecuteNonQuery
				(
					@"DELETE 
						FROM [Caching] 
						WHERE ([Type]=@Type1 OR [Type]=@Type2) AND [PageID]=@ID AND [Version]=@Version",
					this.WebProject.DataQuerier.CreateParameterCollection
					(
						((IAdoNetParameterCreator)this.WebProject.DataQuerier).CreateParameter("@Type1", (int)type1),
						((IAdoNetParameterCreator)this.WebProject.DataQuerier).CreateParameter("@Type2", (int)type2),
						((IAdoNetParameterCreator)this.WebProject.DataQuerier).CreateParameter("@ID", pageID),
						((IAdoNetParameterCreator)this.WebProject.DataQuerier).CreateParameter("@Version", (int)outputInformation.VersioningVersion)
					),
					new DataCacheInformation("Caching")
				);
				}
				else
				{
					// Most restrictive form: either type, this page, this exact version, and the
					// Preview flavor only.
					if ((outputInformation.OutputFlavor & OutputFlavor.Preview) != 0)
					{
					this.WebProject.DataQuerier.ExecuteNonQuery
					(
						@"DELETE 
							FROM [Caching] 
							WHERE ([Type]=@Type1 OR [Type]=@Type2) AND [PageID]=@ID AND [Version]=@Version AND [OutputFlavor]=@Flavor",
						this.WebProject.DataQuerier.CreateParameterCollection
						(
							((IAdoNetParameterCreator)this.WebProject.DataQuerier).CreateParameter("@Type1", (int)type1),
							((IAdoNetParameterCreator)this.WebProject.DataQuerier).CreateParameter("@Type2", (int)type2),
							((IAdoNetParameterCreator)this.WebProject.DataQuerier).CreateParameter("@ID", pageID),
							((IAdoNetParameterCreator)this.WebProject.DataQuerier).CreateParameter("@Version", (int)outputInformation.VersioningVersion),
					((IAdoNetParameterCreator)this.WebProject.DataQuerier).CreateParameter("@Flavor", (int)OutputFlavor.Preview)
						),
						new DataCacheInformation("Caching")
					);
					}
					// Same filters as the Preview statement above, with @Flavor bound to the
					// Output value instead.
					if ((outputInformation.OutputFlavor & OutputFlavor.Output) != 0)
					{
					this.WebProject.DataQuerier.ExecuteNonQuery
					(
						@"DELETE 
							FROM [Caching] 
							WHERE ([Type]=@Type1 OR [Type]=@Type2) AND [PageID]=@ID AND [Version]=@Version AND [OutputFlavor]=@Flavor",
						this.WebProject.DataQuerier.CreateParameterCollection
						(
							((IAdoNetParameterCreator)this.WebProject.DataQuerier).CreateParameter("@Type1", (int)type1),
							((IAdoNetParameterCreator)this.WebProject.DataQuerier).CreateParameter("@Type2", (int)type2),
							((IAdoNetParameterCreator)this.WebProject.DataQuerier).CreateParameter("@ID", pageID),
							((IAdoNetParameterCreator)this.WebProject.DataQuerier).CreateParameter("@Version", (int)outputInformation.VersioningVersion),
					((IAdoNetParameterCreator)this.WebProject.DataQuerier).CreateParameter("@Flavor", (int)OutputFlavor.Output)
						),
						new DataCacheInformation("Caching")
					);
					}
				}
			}
		}
	}
}
