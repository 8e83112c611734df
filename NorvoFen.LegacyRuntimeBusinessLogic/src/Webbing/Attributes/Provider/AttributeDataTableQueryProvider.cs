/*
 * Answers attribute lookups from one in-memory copy of the whole Attribute table, which is loaded
 * lazily on first use and then filtered with DataTable.Select or a sorted DataView. All reads and
 * resets run under one lock. The cache manager calls back on invalidation or scavenging, and both
 * callbacks drop the cached table and view so the next read reloads them. Registration with the
 * cache manager happens in the constructor and is undone on dispose or finalization.
 */
using System;
using System.Data;
using System.Text;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Caching;
using Ralvenor.VoyagerLibrary.Data.Common;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
using System.Collections.Generic;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Attributes.Provider
{
	/// <summary>
	/// <see cref="AttributeQueryProviderBase"/> using the data table.
	/// This is an in-memory caching strategy.
	/// </summary>
	internal class AttributeDataTableQueryProvider : AttributeQueryProviderBase, IDataCacheManagerNotification, IDisposable
	{
		/// <summary>
		/// Minimum gap between scavenge-triggered rebuilds; scavenge callbacks arriving within 30
		/// minutes of the last rebuild are ignored.
		/// </summary>
		private static readonly TimeSpan ScavengeDelta = new TimeSpan(0, 30, 0);
		private readonly object _cacheLock = new object();
		/// <summary>
		/// Null means not loaded yet; Reset sets it back to null and the AllAttributesTable getter
		/// reloads it.
		/// </summary>
		private volatile DataTable _cacheForAllAttributesTable;
		/// <summary>
		/// The view wraps the cached table, so it must be cleared together with the table or it
		/// would keep filtering the old rows.
		/// </summary>
		private volatile DataView _globalAttributesByNameView;
		/// <summary>
		/// Starts at MinValue, so the first scavenge callback always rebuilds.
		/// </summary>
		private DateTime _lastScavengeTime = DateTime.MinValue;

		public AttributeDataTableQueryProvider(WebProject webProject)
			: base(webProject)
		{
			// Registration routes OnInvalidatedData and OnScavenged to this instance; doDispose
			// removes it again.
			webProject.DataQuerier.CacheManager.RegisterNotification(this);
		}

		private DataTable AllAttributesTable
		{
			get
			{
				var cache = this._cacheForAllAttributesTable;
				if (cache == null)
				{
					var sql = "SELECT * FROM [Attribute]";
					// LoadAll reads every row. The "Attribute" tag is the same name
					// OnInvalidatedData looks for.
					cache = this.WebProject.DataQuerier.ExecuteTable(sql, AdoNetExecuteOption.LoadAll, new DataCacheInformation("Attribute"));
					this._cacheForAllAttributesTable = cache;
				}
				return cache;
			}
		}
		private DataView GlobalAttributesByNameView
		{
			get
			{
				var cache = this._globalAttributesByNameView;
				if (cache == null)
				{
					// Sorting on Name is what lets DataView.Find search by name; the row filter
					// keeps only global rows, with no page and no page item.
					cache = this._globalAttributesByNameView = new DataView(this.AllAttributesTable) { Sort = "Name", RowFilter = "[PageID] IS NULL AND [PageItemID] IS NULL" };
				}
				return cache;
			}
		}

		void IDataCacheManagerNotification.OnInvalidatedData(object sender, InvalidatedDataEventArgs args)
		{
			// A null name list or one without "Attribute" leaves the cache as it is.
			if (args.RelatedObjectNames != null && args.RelatedObjectNames.Contains("Attribute"))
			{
				// Dataset has changed: rebuild cache.
				this.Refill();
			}
		}

		void IDataCacheManagerNotification.OnScavenged(object sender, EventArgs args)
		{
			// Example: if the last rebuild was at 10:00, a callback at 10:20 does nothing, while
			// one at 10:31 rebuilds and records 10:31.
			if (this._lastScavengeTime + AttributeDataTableQueryProvider.ScavengeDelta < DateTime.Now)
			{
				// Idle Time passed: rebuild cache.
				this.Refill();
				this._lastScavengeTime = DateTime.Now;
			}
		}

		void IDisposable.Dispose()
		{
			this.doDispose();
			GC.SuppressFinalize(this);
		}

		~AttributeDataTableQueryProvider()
		{
			this.doDispose();
		}

		private void doDispose()
		{
			// Each link is checked because the finalizer can run after the project or its querier
			// is gone.
			if (this.WebProject != null && this.WebProject.HasDataQuerier && this.WebProject.DataQuerier != null && this.WebProject.DataQuerier.CacheManager != null)
			{
				this.WebProject.DataQuerier.CacheManager.UnregisterNotification(this);
			}
		}

		internal override WebAttribute GetAttributeByName(string name)
		{
			lock (this._cacheLock)
			{
				// Find returns -1 when no row has this name as its sort key.
				var index = this.GlobalAttributesByNameView.Find(name);
				if (index < 0)
				{
					return null;
				}
				var attr = new WebAttribute(this.WebProject);
				attr.Load(this.GlobalAttributesByNameView[index].Row);
				return attr;
			}
		}

		internal override WebAttribute GetAttributeByName(string name, WebPage page)
		{
			lock (this._cacheLock)
			{
				// The name is escaped before it goes into the filter text; only Name and PageID
				// are compared, and the first matching row is loaded.
				var filter = string.Format("[Name]='{0}' AND [PageID]={1}", DBHelper.EscapeSql(name), page.ID);
				var rows = this.AllAttributesTable.Select(filter);
				if (rows.Length <= 0)
				{
					return null;
				}
				var att = new WebAttribute(this.WebProject);
				att.Load(rows[0]);
				return att;
			}
		}

		internal override WebAttributeCollection GetNonInheritedAttributesByNames(ICollection<string> attributeNames, WebPage page)
		{
			var col = new WebAttributeCollection();
			// An empty name list returns an empty collection without touching the cache.
			if (attributeNames.Count > 0)
			{
				var sb = new StringBuilder();
				sb.Append("(");
				// Example: names a and b with page 5 give "([Name]='a' OR [Name]='b') AND
				// [PageID]=5".
				var i = 0;
				foreach (var name in attributeNames)
				{
					if (i > 0)
					{
						sb.Append(" OR ");
					}
					sb.AppendFormat("[Name]='{0}'", DBHelper.EscapeSql(name));
					i++;
				}
				sb.Append(")");
				lock (this._cacheLock)
				{
					// The parentheses make the AND apply to the whole OR group.
					var filter = string.Format("{0} AND [PageID]={1}", sb, page.ID);
					var rows = this.AllAttributesTable.Select(filter);
					if (rows.Length > 0)
					{
						foreach (var row in rows)
						{
							var att = new WebAttribute(this.WebProject);
							att.Load(row);
							col.Add(att);
						}
					}
				}
			}
			return col;
		}

		internal override void Reset()
		{
			// Clearing both fields under the lock keeps a lookup from running against a view whose
			// table was dropped midway.
			lock (this._cacheLock)
			{
				this._cacheForAllAttributesTable = null;
				this._globalAttributesByNameView = null;
			}
		}

		

		public override WebAttributeCollection GetAllAttributesWithName(string name)
		{
			var col = new WebAttributeCollection();
			lock (this._cacheLock)
			{
				var filter = string.Format("[Name]='{0}'", DBHelper.EscapeSql(name));
				var rows = this.AllAttributesTable.Select(filter);
				if (rows.Length > 0)
				{
					foreach (var row in rows)
					{
						var att = new WebAttribute(this.WebProject);
						att.Load(row);
						col.Add(att);
					}
				}
			}
			return col;
		}

		public override WebAttributeCollection GetAllAttributesWithName(IEnumerable<int> pageIDs, string name)
		{
			var col = new WebAttributeCollection();
			var sb = new StringBuilder();
			// Page IDs are joined with commas, e.g. 3 and 7 give "IN (3,7)".
			var list = new List<int>(pageIDs);
			list.ForEach(delegate(int id)
				{
					if (sb.Length > 0) sb.Append(',');
					sb.Append(id);
				});
			// With no page IDs, an empty collection is returned and no filter with an empty IN
			// list is built.
			if (sb.Length == 0) return col;
			lock (this._cacheLock)
			{
				var filter = string.Format("[Name]='{0}' AND [PageID] IN ({1})", DBHelper.EscapeSql(name), sb);
				var rows = this.AllAttributesTable.Select(filter);
				if (rows.Length > 0)
				{
					foreach (var row in rows)
					{
						var att = new WebAttribute(this.WebProject);
						att.Load(row);
						col.Add(att);
					}
				}
			}
			return col;
		}

		private void Refill()
		{
			// Resets the cache (lazy initialization).
			lock (this._cacheLock)
			{
				// Reset takes the same lock again, which is allowed because C# locks are
				// re-entrant for the owning thread.
				this.Reset();
			}
		}
	}
}
