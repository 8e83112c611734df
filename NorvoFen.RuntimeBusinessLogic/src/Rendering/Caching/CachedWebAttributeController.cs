/*
 * Caches page attributes for one web project as an immutable snapshot and resolves each lookup up
 * the page tree. The first read builds the snapshot from the Page and Attribute tables plus
 * template-scoped global attributes. Readers get it through a volatile read without locking.
 * Rebuilds and writes hold _syncRoot. SetAttribute replaces the snapshot with a copy that has one
 * entry changed. An outside change notice drops the snapshot so the next read rebuilds it. The
 * factory keeps one controller per project in its lifetime storage.
 */
using System.Data;
using System.Diagnostics;
using System.Threading;
using System.Linq;
using System.Collections.Generic;
using Ralvenor.VoyagerLibrary.Data.Caching;
using NorvoFen.RuntimeBase.Collections;
using NorvoFen.RuntimeBusinessLogic.Layouts.Attributes;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Caching
{
	public sealed class CachedWebAttributeController
	{
		private readonly WebProject _project;
		/// <summary>
		/// Null means the snapshot is not built or was discarded. A snapshot is replaced but never
		/// changed, so a reader holding an old one still sees a consistent set.
		/// </summary>
		private CachedWebAttributeController.Snapshot? _snapshot;
		private readonly Lock _syncRoot = new();

		internal CachedWebAttributeController(WebProject project)
		{
			_project = project;
		}

		/// <summary>
		/// The snapshot is discarded whatever change type or object is passed.
		/// </summary>
		public void NotifySomethingOutsideChanged(CacheOutsideChangeType type = CacheOutsideChangeType.Unknown, object? outsideChangedObject = null)
		{
			lock (_syncRoot)
			{
				Volatile.Write(ref _snapshot, null);
			}
		}

		/// <summary>
		/// If no snapshot exists, one is loaded first, so the change lands on fresh data.
		/// </summary>
		public void SetAttribute(int pageID, string name, string? value)
		{
			lock (_syncRoot)
			{
				CachedWebAttributeController.Snapshot snapshot = getSnapshotLocked().SetAttribute(pageID, name, value);
				Volatile.Write(ref _snapshot, snapshot);
			}
		}

		public CachedWebAttribute? GetAttribute(int pageID, string name)
		{
			return getSnapshot().GetAttribute(pageID, name);
		}

		public CachedWebAttribute? GetAttribute(string name)
		{
			return getSnapshot().GetAttribute(name);
		}

		/// <summary>
		/// This is the lock-free fast path. On a miss, getSnapshotLocked checks again under the
		/// lock so only one thread builds.
		/// </summary>
		private CachedWebAttributeController.Snapshot getSnapshot()
		{
			var snapshot = Volatile.Read(ref _snapshot);
			if (snapshot != null)
			{
				return snapshot;
			}

			lock (_syncRoot)
			{
				return getSnapshotLocked();
			}
		}

		private CachedWebAttributeController.Snapshot getSnapshotLocked()
		{
			var snapshot = _snapshot;
			if (snapshot != null)
			{
				return snapshot;
			}

			snapshot = createSnapshot();
			Volatile.Write(ref _snapshot, snapshot);
			return snapshot;
		}

		private CachedWebAttributeController.Snapshot createSnapshot()
		{
			// A null querier or table gives an empty list. A null ParentPageID becomes 0, which
			// ends the walk up the tree.
			var pages = _project.DataQuerier?.ExecuteTable("SELECT [ID], [ParentPageID] FROM [Page]", new DataCacheInformation(["Page"]))?.AsEnumerable().Select(row => new CachedWebPage
			{
				ID = row.Field<int>("ID"),
				ParentID = row.Field<int?>("ParentPageID") ?? 0
			}).ToList() ?? [];

			// A null PageID becomes 0, the global scope.
			List<CachedWebAttribute> attributeList = _project.DataQuerier?.ExecuteTable("SELECT [PageID], [Name], [Value], [Entail] FROM [Attribute]", new DataCacheInformation(["Attribute"]))?.AsEnumerable().Select(row => new CachedWebAttribute
			{
				PageID = row.Field<int?>("PageID") ?? 0,
				Name = row.Field<string>("Name")!,
				Value = row.Field<string?>("Value"),
				Entail = row.Field<bool>("Entail")
			}).ToList() ?? [];

			// A template attribute is added only when the database has no global row with that
			// name, so database values win.
			IEnumerable<CachedWebAttribute> globalAttributes = new ScopedTemplateAttributesReadController(_project.Context.GetFolderScopeSearchContext(_project)).ReadAllAttributes(null)
				.Select(row => new CachedWebAttribute
				{
					PageID = 0,
					Name = row.Name,
					Entail = row.Entail,
					Value = row.Value
				})
				.Where(a => attributeList.None(b => b.Name == a.Name && b.PageID == 0));
			attributeList.AddRange(globalAttributes);
			return CachedWebAttributeController.Snapshot.Create(pages, attributeList);
		}

		private sealed class Snapshot
		{
			/// <summary>
			/// Maps each page to its parent. Pages missing from the map act as if their parent were
			/// 0.
			/// </summary>
			private readonly Dictionary<int, int> _parentPageIDsByPageID;
			private readonly Dictionary<CachedWebAttributeController.AttributeKey, CachedWebAttribute> _attributesByPageIDAndName;
			/// <summary>
			/// Holds only the Entail attributes, which are the ones consulted once a lookup has
			/// moved above the starting page.
			/// </summary>
			private readonly Dictionary<CachedWebAttributeController.AttributeKey, CachedWebAttribute> _entailedAttributesByPageIDAndName;

			private Snapshot(Dictionary<int, int> parentPageIDsByPageID, Dictionary<CachedWebAttributeController.AttributeKey, CachedWebAttribute> attributesByPageIDAndName, Dictionary<CachedWebAttributeController.AttributeKey, CachedWebAttribute> entailedAttributesByPageIDAndName)
			{
				_parentPageIDsByPageID = parentPageIDsByPageID;
				_attributesByPageIDAndName = attributesByPageIDAndName;
				_entailedAttributesByPageIDAndName = entailedAttributesByPageIDAndName;
			}

			public static CachedWebAttributeController.Snapshot Create(IEnumerable<CachedWebPage> pages, IEnumerable<CachedWebAttribute> attributes)
			{
				var parentPageIDsByPageID = new Dictionary<int, int>();
				var attributesByPageIDAndName = new Dictionary<CachedWebAttributeController.AttributeKey, CachedWebAttribute>();
				var entailedAttributesByPageIDAndName = new Dictionary<CachedWebAttributeController.AttributeKey, CachedWebAttribute>();

				foreach (CachedWebPage page in pages)
				{
					// For a duplicate page ID, the first row is kept.
					parentPageIDsByPageID.TryAdd(page.ID, page.ParentID);
				}

				foreach (CachedWebAttribute attribute in attributes)
				{
					indexAttribute(attributesByPageIDAndName, entailedAttributesByPageIDAndName, attribute);
				}

				return new CachedWebAttributeController.Snapshot(parentPageIDsByPageID, attributesByPageIDAndName, entailedAttributesByPageIDAndName);
			}

			/// <summary>
			/// For example, page 7 has parent 3, and page 3 has parent 0. The lookup tries (7,
			/// name) among all attributes, then (3, name) among entailed ones only. It then leaves
			/// the loop and tries (0, name) among all attributes. A pageID of 0 or less goes
			/// straight to the global lookup.
			/// </summary>
			public CachedWebAttribute? GetAttribute(int pageID, string name)
			{
				bool entailNeeded = false;
				while (pageID > 0)
				{
					CachedWebAttribute? attribute = tryGetAttribute(pageID, name, entailNeeded);
					if (attribute != null)
					{
						return attribute;
					}

					entailNeeded = true;
					pageID = _parentPageIDsByPageID.GetValueOrDefault(pageID);
				}

				return tryGetAttribute(0, name, false);
			}

			public CachedWebAttribute? GetAttribute(string name)
			{
				return tryGetAttribute(0, name, false);
			}

			public CachedWebAttributeController.Snapshot SetAttribute(int pageID, string name, string? value)
			{
				// Non-positive IDs are folded to 0, the same way indexAttribute does.
				int normalizedPageID = pageID <= 0 ? 0 : pageID;
				var key = new CachedWebAttributeController.AttributeKey(normalizedPageID, name);
				// Only the copies change, so readers of the current snapshot are unaffected. The
				// parent map is shared, not copied.
				var attributes = new Dictionary<CachedWebAttributeController.AttributeKey, CachedWebAttribute>(_attributesByPageIDAndName);
				var entailedAttributes = new Dictionary<CachedWebAttributeController.AttributeKey, CachedWebAttribute>(_entailedAttributesByPageIDAndName);

				CachedWebAttribute attribute;
				// A new attribute defaults to Entail true. An existing one keeps its page, name
				// and Entail flag, and only its value changes.
				if (!attributes.TryGetValue(key, out CachedWebAttribute? existingAttribute))
				{
					attribute = new CachedWebAttribute
					{
						Entail = true,
						PageID = normalizedPageID,
						Name = name,
						Value = value
					};
				}
				else
				{
					attribute = new CachedWebAttribute
					{
						PageID = existingAttribute.PageID,
						Name = existingAttribute.Name,
						Entail = existingAttribute.Entail,
						Value = value
					};
				}

				attributes[key] = attribute;
				if (attribute.Entail)
				{
					entailedAttributes[key] = attribute;
				}
				else
				{
					entailedAttributes.Remove(key);
				}

				return new CachedWebAttributeController.Snapshot(_parentPageIDsByPageID, attributes, entailedAttributes);
			}

			private CachedWebAttribute? tryGetAttribute(int pageID, string name, bool entailNeeded)
			{
				var key = new CachedWebAttributeController.AttributeKey(pageID, name);
				if (!entailNeeded)
				{
					return _attributesByPageIDAndName.GetValueOrDefault(key);
				}

				return _entailedAttributesByPageIDAndName.GetValueOrDefault(key);
			}

			private static void indexAttribute(IDictionary<CachedWebAttributeController.AttributeKey, CachedWebAttribute> attributesByPageIDAndName, IDictionary<CachedWebAttributeController.AttributeKey, CachedWebAttribute> entailedAttributesByPageIDAndName, CachedWebAttribute attribute)
			{
				// Rows without a name are left out of both indexes.
				if (attribute.Name == null)
				{
					return;
				}

				var key = new CachedWebAttributeController.AttributeKey(attribute.PageID <= 0 ? 0 : attribute.PageID, attribute.Name);
				// TryAdd keeps the first attribute for a key. Database rows come before template
				// rows in the list, so they take priority.
				attributesByPageIDAndName.TryAdd(key, attribute);
				if (attribute.Entail)
				{
					entailedAttributesByPageIDAndName.TryAdd(key, attribute);
				}
			}
		}

		/// <summary>
		/// Record struct equality compares PageID and Name, and the name comparison is
		/// case-sensitive.
		/// </summary>
		private readonly record struct AttributeKey(int PageID, string Name);
	}

	internal static class CachedWebAttributeControllerFactory
	{
		public static CachedWebAttributeController Get(WebProject project)
		{
			// A missing entry, or an entry of another type, is replaced by a new controller stored
			// under this fixed key.
			if (project.LoadedLifetimeObjectStorage["CachedWebAttributeController"] is not CachedWebAttributeController controller)
			{
				controller = new CachedWebAttributeController(project);
				project.LoadedLifetimeObjectStorage["CachedWebAttributeController"] = controller;
			}

			return controller;
		}
	}

	/// <summary>
	/// ParentID is 0 for a page without a parent.
	/// </summary>
	[DebuggerDisplay("ID = {ID}, parent ID = {ParentID}")]
	public sealed class CachedWebPage
	{
		public int ID { get; set; }
		public int ParentID { get; set; }
	}
}
