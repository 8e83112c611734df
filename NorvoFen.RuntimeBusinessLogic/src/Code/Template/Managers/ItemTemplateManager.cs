/*
 * Loads ItemTemplate entities for one template project and answers lookups by name, type and
 * article style through a swappable read provider. The memory provider searches a lazily filled
 * set holding this project's templates plus those of the SmartObjectTemplateProject, guarded by
 * _cacheLock. The database provider runs a parameterized query per call and, when nothing matches,
 * asks the next project in the bubble chain. The IsCacheActive setter picks the provider, and both
 * the constructor and ClearCache re-run it by assigning the property to itself. The instance
 * registers with the application cache manager on construction, and scavenge notifications clear
 * it at most once every two hours.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Xml;
using Zeta.EnterpriseLibrary.Caching;
using Zeta.EnterpriseLibrary.Common.Caching.AtDataSource;
using Zeta.EnterpriseLibrary.Common.Collections;
using Zeta.EnterpriseLibrary.Data.Caching;
using Zeta.EnterpriseLibrary.Data.Base;
using Zeta.EnterpriseLibrary.Data;
using NorvoFen.RuntimeBase.Code.Caching;
using NorvoFen.RuntimeBusinessLogic.Code.AppHost;
using NorvoFen.RuntimeBusinessLogic.Code.Template.Entities;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.PageItems;

namespace NorvoFen.RuntimeBusinessLogic.Code.Template.Managers
{
    /// <summary>
    /// Manages <see cref="ItemTemplate"/> entities.
    /// </summary>
	public class ItemTemplateManager : TemplateManagerBase, IActivatableCache, IDataCacheManagerNotification, IDisposable
	{
        /// <summary>
        /// Lookup contract shared by both providers; every public lookup of the manager forwards to
        /// whichever implementation _currentReadProvider holds at call time.
        /// </summary>
        private interface IReadProvider
        {
            ItemTemplate GetItemTemplate(string name, ItemTemplateType type, string articleStyleName);
            string[] GetItemTemplateNames(string articleStyleName);
            ItemTemplate GetItemTemplate(string articleStyleName);
        }

        /// <summary>
        /// Queries the project's DataQuerier on every lookup; all results carry the "ItemTemplate"
        /// cache tag, the same tag ClearCache invalidates for Access databases.
        /// </summary>
        private sealed class ReadFromDatabaseProvider : IReadProvider
        {
            private readonly ItemTemplateManager _manager;

            public ReadFromDatabaseProvider(ItemTemplateManager manager)
            {
                _manager = manager;
            }

            ItemTemplate IReadProvider.GetItemTemplate(string name, ItemTemplateType type, string articleStyleName)
            {
                IAdoNetQuerier dataQuerier = _manager.TemplateProject.DataQuerier;
                const string sql = @"SELECT *
					FROM [ItemTemplate] 
					WHERE [Name]=@Name AND [ArticleStyle]=@ArticleStyle AND [Type]=@Type";
                // The type is stored as text in the table, so it is converted with TemplateHelper
                // before binding to @Type.
                IAdoNetParameterCollection parameters = _manager.TemplateProject.DataQuerier.CreateParameterCollection(
                        _manager.TemplateProject.DataQuerier.CreateParameter("@Name", name),
                        _manager.TemplateProject.DataQuerier.CreateParameter("@ArticleStyle", articleStyleName),
                        _manager.TemplateProject.DataQuerier.CreateParameter("@Type", TemplateHelper.GetStringByItemTemplateType(type))
                    );
                DataRow row = dataQuerier.ExecuteRow(
                    sql, 
                    parameters,
                    new DataCacheInformation("ItemTemplate")
                    );

                // No row in this project: the lookup moves to the next project in the bubble
                // chain, whose manager answers with its own current provider, so the search
                // recurses until a row is found or the chain ends with null.
                if (row == null)
                {
                    TemplateProject nextTemplateProject = _manager.TemplateProject.GetNextTemplateProjectInBubbleChain();
                    if (nextTemplateProject == null)
                    {
                        return null;
                    }

                    return nextTemplateProject.ItemTemplateManager.GetItemTemplate(name, type, articleStyleName);
                }

                ItemTemplate itemTemplate = new ItemTemplate(_manager.TemplateProject);
                itemTemplate.Load(row);

                return itemTemplate;
            }

            string[] IReadProvider.GetItemTemplateNames(string articleStyleName)
            {
                IAdoNetQuerier dataQuerier = _manager.TemplateProject.DataQuerier;
                const string sql = @"SELECT [Name] 
					FROM [ItemTemplate] 
					WHERE [ArticleStyle]=@ArticleStyle 
					ORDER BY [Name]";
                IAdoNetParameterCollection parameters = _manager.TemplateProject.DataQuerier.CreateParameterCollection(
                    _manager.TemplateProject.DataQuerier.CreateParameter("@ArticleStyle", articleStyleName)
                    );
                DataTable table = dataQuerier.ExecuteTable(
                    sql, 
                    parameters,
                    new DataCacheInformation("ItemTemplate")
                    );

                // Names from this project come first, ordered by Name in SQL, then the names from
                // every later project in the chain, gathered recursively through each next
                // manager.
                Set<string> set = new Set<string>();
                if (table != null)
                {
                    foreach (DataRow row in table.Rows)
                    {
                        string itemTemplateName;
                        DBHelper.ReadField(out itemTemplateName, row[0]);

                        set.Add(itemTemplateName);
                    }
                }

                var nextManager = _manager.TemplateProject.GetNextTemplateProjectInBubbleChain();
                if(nextManager != null)
                {
                    set.AddRange(nextManager.ItemTemplateManager.GetItemTemplateNames(articleStyleName));
                }

                return set.ToArray();
            }

            ItemTemplate IReadProvider.GetItemTemplate(string articleStyleName)
            {
                IAdoNetQuerier dataQuerier = _manager.TemplateProject.DataQuerier;
                // There is no ORDER BY, so when several rows share the style, which one ExecuteRow
                // returns depends on the database.
                const string sql = @"SELECT *
					FROM [ItemTemplate] 
					WHERE [ArticleStyle]=@ArticleStyle";
                IAdoNetParameterCollection parameters = _manager.TemplateProject.DataQuerier.CreateParameterCollection(
                        _manager.TemplateProject.DataQuerier.CreateParameter("@ArticleStyle", articleStyleName)
                    );
                DataRow row = dataQuerier.ExecuteRow(
                    sql, 
                    parameters,
                    new DataCacheInformation("ItemTemplate")
                    );

                if (row == null)
                {
                    TemplateProject nextTemplateProject = _manager.TemplateProject.GetNextTemplateProjectInBubbleChain();
                    if (nextTemplateProject == null)
                    {
                        return null;
                    }

                    return nextTemplateProject.ItemTemplateManager.GetItemTemplate(articleStyleName);
                }

                ItemTemplate itemTemplate = new ItemTemplate(_manager.TemplateProject);
                itemTemplate.Load(row);

                return itemTemplate;
            }
        }

        /// <summary>
        /// Searches the in-memory set under _cacheLock so a concurrent
        /// ClearCacheFor_AllItemTemplates cannot empty it mid-search. Name and style compare
        /// case-insensitively. There is no bubble-chain fallback here; the set already includes the
        /// SmartObjectTemplateProject's templates.
        /// </summary>
        private sealed class ReadFromMemoryProvider : IReadProvider
        {
            private readonly ItemTemplateManager _manager;

            public ReadFromMemoryProvider(ItemTemplateManager manager)
            {
                _manager = manager;
            }

            ItemTemplate IReadProvider.GetItemTemplate(string name, ItemTemplateType type, string articleStyleName)
            {
                ItemTemplate result;
                lock (_manager._cacheLock)
                {
                    Set<ItemTemplate> all = _manager.GetCacheFor_AllItemTemplates();

					result = all.Find(item 
						=> item.Type == type
						&& string.Compare(item.Name, name, true) == 0
						&& string.Compare(item.ArticleStyleName, articleStyleName, true) == 0);
                }

                return result;
            }

            string[] IReadProvider.GetItemTemplateNames(string articleStyleName)
            {
                Set<string> set = new Set<string>();

                lock (_manager._cacheLock)
                {
                    foreach (ItemTemplate item in _manager.GetCacheFor_AllItemTemplates())
                    {
                        if (string.Compare(item.ArticleStyleName, articleStyleName, true) == 0)
                        {
                            set.Add(item.Name);
                        }
                    }
                }

                return set.ToArray();
            }

            ItemTemplate IReadProvider.GetItemTemplate(string articleStyleName)
            {
                ItemTemplate result;
                lock (_manager._cacheLock)
                {
                    Set<ItemTemplate> all = _manager.GetCacheFor_AllItemTemplates();

					// Find returns the first template in set order whose style matches, ignoring
					// name and type.
					result = all.Find(item
						=> string.Compare(item.ArticleStyleName, articleStyleName, true) == 0);
                }

                return result;
            }
        }

		#region fields

        /// <summary>
        /// Replaced only by the IsCacheActive setter; a lookup uses the provider that was current
        /// when it started.
        /// </summary>
        private IReadProvider _currentReadProvider;
        /// <summary>
        /// Filled on the first memory lookup and emptied by ClearCacheFor_AllItemTemplates; read,
        /// filled and cleared only under _cacheLock.
        /// </summary>
        private readonly Set<ItemTemplate> _cacheFor_AllItemTemplates = new Set<ItemTemplate>();
        private readonly object _cacheLock = new object();

        /// <summary>
        /// Starts at MinValue, so the first scavenge notification always clears the cache.
        /// </summary>
        private DateTime _lastScavengeTime = DateTime.MinValue;
		private int _scavengeCount;

        /// <summary>
        /// Two hours: the minimum gap between two scavenge-driven clears.
        /// </summary>
        private static readonly TimeSpan _scavengeDelta = new TimeSpan(2, 0, 0);

		#endregion

		#region construction

		/// <summary>
        /// Initializes a new instance of the <see cref="ItemTemplateManager"/> class.
		/// </summary>
		/// <param name="templateProject">The TemplateProject specifying the template project 
        /// this manager should work on.</param>
        public ItemTemplateManager(TemplateProject templateProject) 
			: base(templateProject)
		{
            // The memory provider is set first so the getter below sees it. Assigning
            // IsCacheActive to itself then re-runs the setter: the getter returns
            // UseApplicationLevelCaching, so with caching on the memory provider stays; with
            // caching off an Access-backed project switches to the database provider while an
            // XML-backed one stays in memory.
            _currentReadProvider = new ReadFromMemoryProvider(this);
            ((IActivatableCache)this).IsCacheActive = ((IActivatableCache)this).IsCacheActive;
            // DoDispose removes this registration again, called from Dispose or from the
            // finalizer.
            Host.Current.ApplicationCacheManager.RegisterCache(this);
        }

        /// <summary>
        /// Finalizes an instance of the <see cref="ItemTemplateManager"/> class.
        /// </summary>
		~ItemTemplateManager()
		{
			DoDispose();
		}

        /// <inheritdoc />
        public void Dispose()
        {
            DoDispose();
            // Suppressing finalization keeps the finalizer from unregistering a second time after
            // Dispose.
            GC.SuppressFinalize(this); 
        }

        private void DoDispose()
        {
            NorvoFen.RuntimeBase.Code.AppHost.Host.SafeUnregisterCache(this);
        }

		#endregion

		#region public methods

        /// <summary>
        /// Gets an item template by specified <paramref name="name"/> and <paramref name="type"/>.
        /// </summary>
        /// <param name="name">The item template name.</param>
        /// <param name="type">The item template type.</param>
        /// <returns>The new created/initialized ItemTemplate with ItemTemplateData and collection of
        /// ItemTemplateDataStyleFlow objects filled.</returns>
        public ItemTemplate GetItemTemplate(string name, ItemTemplateType type)
        {
            // Forwards with WebArticleStyle.None as the style name, so the lookup matches only
            // templates stored with that style.
            return GetItemTemplate(name, type, WebArticleStyle.None);
        }

        /// <summary>
        /// Gets an item template by specified template <paramref name="name"/>, <paramref name="type"/>
        /// and <paramref name="articleStyleName"/>.
        /// </summary>
        /// <param name="name">The item template name.</param>
        /// <param name="type">The item type.</param>
        /// <param name="articleStyleName">The name of the style of the page's article to that
        /// <see cref="ItemTemplate"/> should be applied.</param>
        /// <returns>The new created/initialized ItemTemplate with ItemTemplateData and collection of
        /// ItemTemplateDataStyleFlow objects filled.</returns>
        public ItemTemplate GetItemTemplate(string name, ItemTemplateType type, string articleStyleName)
        {
            return _currentReadProvider.GetItemTemplate(name, type, articleStyleName);
        }

        internal string[] GetItemTemplateNames(WebArticle article)
        {
            return GetItemTemplateNames(article.StyleName);
        }

        internal string[] GetItemTemplateNames(WebArticleStyle articleStyle)
        {
            return GetItemTemplateNames(articleStyle.Name);
        }

        internal string[] GetItemTemplateNames(string articleStyleName)
        {
            return _currentReadProvider.GetItemTemplateNames(articleStyleName);
        }

        /// <summary>
        /// Gets the first item template for the specified <paramref name="articleStyleName"/>.
        /// </summary>
        /// <param name="articleStyleName">The name of the article style.</param>
        /// <returns>The item template found or null.</returns>
        public ItemTemplate GetItemTemplate(string articleStyleName)
        {
            return _currentReadProvider.GetItemTemplate(articleStyleName);
        }

        #endregion

        #region private methods

        /// <summary>
        /// Reads every item template of this project straight from its store, bypassing both
        /// providers and the in-memory set: all rows of the ItemTemplate table ordered by Name,
        /// Type and ArticleStyle, or each child node of template/items in the template XML. Any
        /// other container type throws ArgumentOutOfRangeException.
        /// </summary>
        private Set<ItemTemplate> GetAll()
        {
            Set<ItemTemplate> result = new Set<ItemTemplate>();

            switch (TemplateProject.TemplateDataContainer)
            {
                case TemplateProject.TemplateDataContainerType.MicrosoftAccessDatabase:
                    DataTable itemTemplateTable = 
                        TemplateProject.DataQuerier.ExecuteTable(
                            @"SELECT *
                        FROM [ItemTemplate] 
                        ORDER BY [Name], [Type], [ArticleStyle]",
                            new DataCacheInformation("ItemTemplate")
                            );

                    if (itemTemplateTable != null)
                    {
                        foreach (DataRow row in itemTemplateTable.Rows)
                        {
                            ItemTemplate itemTemplate = new ItemTemplate(TemplateProject);
                            itemTemplate.Load(row);

                            result.Add(itemTemplate);
                        }
                    }

                    break;
                case TemplateProject.TemplateDataContainerType.XmlFile:
                    XmlNode itemTemplateRootNode = TemplateProject.TemplateXml.SelectSingleNode("template/items");
                    if(itemTemplateRootNode != null)
                    {
                        foreach (XmlNode itemNode in itemTemplateRootNode)
                        {
                            ItemTemplate itemTemplate = new ItemTemplate(TemplateProject);
                            itemTemplate.Load(itemNode);

                            result.Add(itemTemplate);
                        }
                    }
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            return result;
        }

        #endregion

        #region caching

        bool IActivatableCache.IsCacheActive
        {
            get
            {
                // True only while the memory provider is active and application-level caching is
                // on; an XML project kept on the memory provider because caching is off still
                // reports false.
                return
                    _currentReadProvider != null
                    && _currentReadProvider.GetType() == typeof(ReadFromMemoryProvider)
                    && Host.Current.ApplicationCacheManager.UseApplicationLevelCaching;
            }
            set
            {
                // Turning caching on installs a fresh memory provider and empties the set so the
                // next lookup reloads it; the SmartObjectTemplateProject keeps its set.
                if (value)
                {
                    _currentReadProvider = new ReadFromMemoryProvider(this);

                    if (!IsSmartObjectTemplateProject)
                    {
                        ClearCacheFor_AllItemTemplates();
                    }
                }
                else
                {
                    // XML projects have no database to query, so they stay on the memory provider
                    // even with caching off.
                    if (TemplateProject.TemplateDataContainer == TemplateProject.TemplateDataContainerType.XmlFile)
                    {
                        _currentReadProvider = new ReadFromMemoryProvider(this);
                        if (!IsSmartObjectTemplateProject)
                        {
                            ClearCacheFor_AllItemTemplates();
                        }
                    }
                    else
                    {
                        _currentReadProvider = new ReadFromDatabaseProvider(this);
                    }
                }
            }
        }

        void IActivatableCache.ClearCache()
        {
            // Does nothing for the SmartObjectTemplateProject. Otherwise an Access project first
            // drops the querier's "ItemTemplate" results, then the setter re-runs: a memory
            // provider is rebuilt and its set emptied, except that an Access project with caching
            // off moves to the database provider, and one already on it stays there because the
            // getter then returns false.
            if(!IsSmartObjectTemplateProject)
            {
                if(TemplateProject.TemplateDataContainer == TemplateProject.TemplateDataContainerType.MicrosoftAccessDatabase)
                {
                    TemplateProject.DataQuerier.InvalidateData(
                        new DataCacheInformation("ItemTemplate")
                        );
                }

                ((IActivatableCache)this).IsCacheActive = ((IActivatableCache)this).IsCacheActive;
            }
        }

        DataCacheManagerStatusInformation IActivatableCache.StatusInformation
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Callers must hold _cacheLock, as the memory provider does; this method does not lock. It
        /// refills whenever the set is empty, so if neither project has templates the load repeats
        /// on every lookup.
        /// </summary>
        private Set<ItemTemplate> GetCacheFor_AllItemTemplates()
        {
            if (_cacheFor_AllItemTemplates.Count <= 0)
            {
                _cacheFor_AllItemTemplates.AddRange(GetAll());
                // The SmartObjectTemplateProject's templates are appended after this project's;
                // its GetAll reads its own store directly without touching its manager's set.
                _cacheFor_AllItemTemplates.AddRange(SmartObjectTemplateProject.ItemTemplateManager.GetAll());
            }

            return _cacheFor_AllItemTemplates;
        }

        private void ClearCacheFor_AllItemTemplates()
        {
            lock (_cacheLock)
            {
                _cacheFor_AllItemTemplates.Clear();
            }
        }

        void IDataCacheManagerNotification.OnInvalidatedData(object sender, InvalidatedDataEventArgs args)
        {
        }

        void IDataCacheManagerNotification.OnScavenged(object sender, EventArgs args)
        {
            // Example: a clear at 10:00 allows the next one only after 12:00, so a notification at
            // 11:30 is ignored and one at 12:05 clears again and resets the time.
            if (_lastScavengeTime + _scavengeDelta < DateTime.Now)
            {
                ((IActivatableCache)this).ClearCache();

                _lastScavengeTime = DateTime.Now;
                _scavengeCount++;
            }
        }

        #endregion
    }
}
