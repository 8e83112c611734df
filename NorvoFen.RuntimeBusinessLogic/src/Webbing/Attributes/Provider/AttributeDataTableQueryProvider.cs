/*
 * Answers attribute lookups from one in-memory copy of the whole Attribute table, loaded on first
 * use, plus a view of that table sorted by Name that holds only global rows (no page and no page
 * item). Lookups by page or by a list of names build DataTable.Select filter strings, with each
 * name passed through DBHelper.EscapeSql. The provider registers with the project's cache manager
 * so that it is told about data changes. An invalidation that names "Attribute", or a scavenge at
 * least thirty minutes after the last one, drops both cached objects so the next query reloads
 * them. All cache access runs under _cacheLock.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Caching;
using Ralvenor.VoyagerLibrary.Data.Common;
using NorvoFen.RuntimeBase.Model;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Attributes.Provider
{
	/// <summary>
	/// Provides attribute queries using a 
	/// cached DataTable and a DataView on it.
	/// </summary>
	internal class AttributeDataTableQueryProvider : AttributeQueryProviderBase, IDataCacheManagerNotification, IDisposable
	{
		/// <summary>
		/// The minimum time between two scavenge-triggered refills.
		/// </summary>
		private static readonly TimeSpan ScavengeDelta = new TimeSpan(0, 30, 0);

		/// <summary>
		/// Guards loading, reading and clearing of the table and the view. The fields are volatile
		/// so that a cleared value is seen by every thread.
		/// </summary>
		private readonly object _cacheLock = new object();
		private volatile DataTable _cacheForAllAttributesTable;
		/// <summary>
		/// Starts at MinValue, so the first scavenge notification always causes a refill.
		/// </summary>
		private DateTime _lastScavengeTime = DateTime.MinValue;
		private volatile DataView _globalAttributesByNameView;

		public AttributeDataTableQueryProvider(WebProject webProject) : base(webProject)
		{
			// Registering here is what routes OnInvalidatedData and OnScavenged to this instance;
			// doDispose undoes it.
			webProject.DataQuerier.CacheManager.RegisterNotification(this);
		}

		private DataTable AllAttributesTable
		{
			get
			{
				// Loads every Attribute row once, tagged with DataCacheInformation("Attribute"),
				// and keeps the table until Reset sets the field back to null.
				return _cacheForAllAttributesTable ??
					   (_cacheForAllAttributesTable = WebProject.DataQuerier.ExecuteTable(
						   "SELECT * FROM [Attribute]", AdoNetExecuteOption.Reader, new DataCacheInformation("Attribute")));
			}
		}

		private DataView GlobalAttributesByNameView
		{
			get
			{
				// DataView.Find searches by the Sort column, so Sort must be "Name" for
				// GetAttributeByName(name) to work. The row filter keeps only global attributes.
				return _globalAttributesByNameView ??
					(_globalAttributesByNameView = new DataView(AllAttributesTable) { Sort = "Name", RowFilter = "[PageID] IS NULL AND [PageItemID] IS NULL" });
			}
		}

		#region IDataCacheManagerNotification Members

		void IDataCacheManagerNotification.OnInvalidatedData(object sender, InvalidatedDataEventArgs args)
		{
			// Invalidations that do not name the "Attribute" object leave the cache in place.
			if (args.RelatedObjectNames != null)
				if (args.RelatedObjectNames.Contains("Attribute"))
					Refill();
		}

		void IDataCacheManagerNotification.OnScavenged(object sender, EventArgs args)
		{
			// Example: after a refill at 10:00, a scavenge at 10:20 does nothing, and one at 10:31
			// refills and moves the mark to 10:31. At exactly 10:30 no refill happens, because the
			// comparison is strict.
			if (_lastScavengeTime + ScavengeDelta < DateTime.Now)
			{
				Refill();
				_lastScavengeTime = DateTime.Now;
			}
		}

		#endregion

		#region IDisposable Members

		void IDisposable.Dispose()
		{
			doDispose();
			GC.SuppressFinalize(this);
		}

		~AttributeDataTableQueryProvider()
		{
			doDispose();
		}

		private void doDispose()
		{
			// Unregistering is skipped when the project has no data querier or cache manager.
			if (WebProject != null && WebProject.HasDataQuerier)
				if (WebProject.DataQuerier != null && WebProject.DataQuerier.CacheManager != null)
					WebProject.DataQuerier.CacheManager.UnregisterNotification(this);
		}

		#endregion

		internal override WebAttribute GetAttributeByName(string name)
		{
			lock (_cacheLock)
			{
				// Find returns -1 when no global row has this name; if several rows share the
				// name, one of them is returned.
				int rowIndex = GlobalAttributesByNameView.Find(name);
				if (rowIndex < 0)
					return null;

				WebAttribute attribute = new WebAttribute(WebProject);
				attribute.Load(GlobalAttributesByNameView[rowIndex].Row);

				return attribute;
			}
		}

		internal override WebAttribute GetAttributeByName(string name, WebPage page)
		{
			lock (_cacheLock)
			{
				// Example: name "Color" and page 12 give "[Name]='Color' AND [PageID]=12". Only
				// the first matching row is loaded.
				string filter = string.Format("[Name]='{0}' AND [PageID]={1}",
										  DBHelper.EscapeSql(name), page.ID);

				DataRow[] rows = AllAttributesTable.Select(filter);

				if (rows.Length <= 0)
					return null;

				WebAttribute attribute = new WebAttribute(WebProject);
				attribute.Load(rows[0]);

				return attribute;
			}
		}

		internal override WebAttributeCollection GetNonInheritedAttributesByNames(ICollection<string> attributeNames, WebPage page)
		{
			WebAttributeCollection newAttributes = new WebAttributeCollection();

			// An empty name list returns an empty collection without touching the cache.
			if (attributeNames.Count > 0)
			{
				StringBuilder sb = new StringBuilder();

				// For the names a and b the filter starts with "([Name]='a' OR [Name]='b')". The
				// parentheses keep the OR group separate from the page condition.
				sb.Append("(");
				int count = 0;

				foreach (string attrName in attributeNames)
				{
					if (count > 0) sb.Append(" OR ");
					sb.AppendFormat("[Name]='{0}'", DBHelper.EscapeSql(attrName));
					count++;
				}
				sb.Append(")");

				lock (_cacheLock)
				{
					string filter = string.Format("{0} AND [PageID]={1}", 
						sb, page.ID);
					
					DataRow[] rows = AllAttributesTable.Select(filter);

					if (rows.Length > 0)
					{
						foreach (DataRow row in rows)
						{
							WebAttribute attribute = new WebAttribute(WebProject);
							attribute.Load(row);
							newAttributes.Add(attribute);
						}
					}
				}
			}

			return newAttributes;
		}

		internal override void Reset()
		{
			// The view is cleared as well because it wraps the old table; the next access rebuilds
			// both from a fresh load.
			lock (_cacheLock)
			{
				_cacheForAllAttributesTable = null;
				_globalAttributesByNameView = null;
			}
		}

		public override WebAttributeCollection GetAllAttributesWithName(string name)
		{
			WebAttributeCollection newAttributes = new WebAttributeCollection();

			lock (_cacheLock)
			{
				// Matches every row with this name, whatever its page or page item.
				string filter = string.Format("[Name]='{0}'",
										  DBHelper.EscapeSql(name));

				DataRow[] rows = AllAttributesTable.Select(filter);

				if (rows.Length > 0)
				{
					foreach (DataRow row in rows)
					{
						WebAttribute attribute = new WebAttribute(WebProject);
						attribute.Load(row);
						newAttributes.Add(attribute);
					}
				}
			}

			return newAttributes;
		}

		public override WebAttributeCollection GetAllAttributesWithName(IEnumerable<int> pageIDs, string name)
		{
			WebAttributeCollection newAttributes = new WebAttributeCollection();

			StringBuilder sb = new StringBuilder();
			// The page IDs are joined with commas, for example 3, 7 and 9 give "3,7,9"; with no
			// IDs the result is an empty collection.
			new List<int>(pageIDs).ForEach(delegate(int id)
			{
				if (sb.Length > 0)
					sb.Append(',');
				sb.Append(id);
			});

			if (sb.Length == 0)
				return newAttributes;

			lock (_cacheLock)
			{
				string filter = string.Format("[Name]='{0}' AND [PageID] IN ({1})",
										  DBHelper.EscapeSql(name), sb);

				DataRow[] rows = AllAttributesTable.Select(filter);

				if (rows.Length > 0)
				{
					foreach (DataRow row in rows)
					{
						WebAttribute attribute = new WebAttribute(WebProject);
						attribute.Load(row);
						newAttributes.Add(attribute);
					}
				}
			}

			return newAttributes;
		}

		private void Refill()
		{
			lock (_cacheLock)
			{
				// Reset takes the same lock again, which is allowed because Monitor locks are
				// re-entrant for the owning thread.
				Reset();
			}
		}

	}
}
