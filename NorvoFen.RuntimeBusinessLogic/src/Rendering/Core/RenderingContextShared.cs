/*
 * Holds state shared by every RenderingContext in one rendering run: statistics, collectors for
 * the finished page, script engine state and several lookup caches. Each cache is a plain
 * Dictionary guarded by its own lock object, so work on one cache never waits on another. Callers
 * try a Get method first and, on a miss, compute the value and store it with the matching Set
 * method. Lookups for partials, item templates and dispatchable-code checks also record a hit or
 * miss in Statistics. Private helpers build the composite keys and turn null parts into empty
 * strings, so equivalent requests map to the same entry.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.Layouts.Core;
using NorvoFen.RuntimeBusinessLogic.Layouts.Scripting.HighLevel;
using NorvoFen.RuntimeBusinessLogic.Layouts.Templates.Partials;
using NorvoFen.RuntimeBusinessLogic.Layouts.Templates.Reading;
using NorvoFen.RuntimeBusinessLogic.Layouts.Tools;
using NorvoFen.RuntimeBusinessLogic.Rendering.Caching;
using NorvoFen.RuntimeBusinessLogic.Rendering.Scripting.Core;
using NorvoFen.RuntimeBusinessLogic.Rendering.Scripting.Engine;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Core
{
    /// <summary>
    /// Stores information that is known on rendering time and that is valid for all rendering processes.
    /// </summary>
    public sealed class RenderingContextShared
    {
        /// <summary>
        /// Record structs compare by value, so lookups with equal path, layout folder, article ID
        /// and flag hit the same entry; because the flag is part of the key, the same include asked
        /// for with both flag values is cached twice.
        /// </summary>
        private readonly record struct PartialLookupKey(string IncludeRelativeFilePath, string LayoutBaseFolderPath, int ArticleID, bool ThrowIfNotFound);

        private readonly record struct ItemTemplateLookupKey(string InternalName, string ArticleStyleName);

        /// <summary>
        /// Texts longer than this are checked without caching, and the check cache stops growing
        /// once it holds the entry limit below.
        /// </summary>
        private const int MaxDispatchableCodeCheckCacheableTextLength = 8192;
        private const int MaxDispatchableCodeCheckCacheEntries = 4096;

        private readonly object _pageValuesWithInheritedSyncRoot = new object();
        private readonly System.Collections.Generic.Dictionary<int, NorvoFen.CommonInterfaces.StringObjectDictionary> _pageValuesWithInheritedByPageID = new System.Collections.Generic.Dictionary<int, NorvoFen.CommonInterfaces.StringObjectDictionary>();
        private readonly object _partialsSyncRoot = new object();
        private readonly System.Collections.Generic.Dictionary<PartialLookupKey, Partial> _partialsByKey = new System.Collections.Generic.Dictionary<PartialLookupKey, Partial>();
        private readonly object _itemTemplatesSyncRoot = new object();
        private readonly System.Collections.Generic.Dictionary<ItemTemplateLookupKey, ItemTemplate> _itemTemplatesByKey = new System.Collections.Generic.Dictionary<ItemTemplateLookupKey, ItemTemplate>();
        private readonly object _dispatchableCodeChecksSyncRoot = new object();
        private readonly System.Collections.Generic.Dictionary<string, bool> _dispatchableCodeChecksByText = new System.Collections.Generic.Dictionary<string, bool>(StringComparer.Ordinal);

        public RenderingDispatcherStatistics Statistics { get; set; } = new RenderingDispatcherStatistics();

        public IRenderingCentral RenderingCentral { get; set; }

        public ScriptsToRunOnFinishedPage ScriptsToRunOnFinishedPage { get; } = new();
        public ScopedLifetimeRenderStorage PageLifetimeRenderStorage { get; } = new();
        public HeadElementsToAddToFinishedPage HeadElementsToAddToFinishedPage { get; } = new();
        public ScriptEngineInformationShared ScriptEngineInfo { get; } = new();
        public CachedWebAttributeController AttributesCache { get; set; }

        /// <summary>
        /// Only positive page IDs are ever stored, so a lookup for 0 or a negative ID always
        /// returns false.
        /// </summary>
        internal bool TryGetPageValuesWithInherited(int pageID, out StringObjectDictionary values)
        {
            lock (_pageValuesWithInheritedSyncRoot)
                return _pageValuesWithInheritedByPageID.TryGetValue(pageID, out values);
        }

        internal void SetPageValuesWithInherited(int pageID, StringObjectDictionary values)
        {
            if (pageID <= 0)
                return;

            lock (_pageValuesWithInheritedSyncRoot)
                _pageValuesWithInheritedByPageID[pageID] = new StringObjectDictionary(values);
        }

        internal void ClearPageValuesWithInherited(int pageID)
        {
            if (pageID <= 0)
                return;

            lock (_pageValuesWithInheritedSyncRoot)
                _pageValuesWithInheritedByPageID.Remove(pageID);
        }

        internal void ClearPageValuesWithInherited()
        {
            lock (_pageValuesWithInheritedSyncRoot)
                _pageValuesWithInheritedByPageID.Clear();
        }

        internal bool TryGetPartial(string includeRelativeFilePath, Layout layout, int articleID, bool throwIfNotFound, out Partial partial)
        {
            lock (_partialsSyncRoot)
            {
                bool found = _partialsByKey.TryGetValue(makePartialLookupKey(includeRelativeFilePath, layout, articleID, throwIfNotFound), out partial);
                // Recorded while the lock is still held, under one category name shared by all
                // partial lookups.
                Statistics.RecordScriptDomAccess("render.partial.lookup", found);
                return found;
            }
        }

        internal void SetPartial(string includeRelativeFilePath, Layout layout, int articleID, bool throwIfNotFound, Partial partial)
        {
            lock (_partialsSyncRoot)
                _partialsByKey[makePartialLookupKey(includeRelativeFilePath, layout, articleID, throwIfNotFound)] = partial;
        }

        internal bool TryGetItemTemplate(string internalName, string articleStyleName, out ItemTemplate itemTemplate)
        {
            lock (_itemTemplatesSyncRoot)
            {
                bool found = _itemTemplatesByKey.TryGetValue(makeItemTemplateLookupKey(internalName, articleStyleName), out itemTemplate);
                Statistics.RecordScriptDomAccess("render.itemTemplate.lookup", found);
                return found;
            }
        }

        internal void SetItemTemplate(string internalName, string articleStyleName, ItemTemplate itemTemplate)
        {
            lock (_itemTemplatesSyncRoot)
                _itemTemplatesByKey[makeItemTemplateLookupKey(internalName, articleStyleName)] = itemTemplate;
        }

        internal bool DoesContainDispatchableCode(string textToProcess)
        {
            // Null or empty text never counts as code and bypasses both the cache and the
            // statistics.
            if (string.IsNullOrEmpty(textToProcess))
                return false;

            if (textToProcess.Length > MaxDispatchableCodeCheckCacheableTextLength)
                return RenderingDispatcherHelper.DoesContainDispatchableCodeUncached(textToProcess);

            lock (_dispatchableCodeChecksSyncRoot)
            {
                // Keys compare ordinally, so texts that differ only in case are separate entries.
                if (_dispatchableCodeChecksByText.TryGetValue(textToProcess, out bool result))
                {
                    Statistics.RecordScriptDomAccess("render.dispatchableCheck", true);
                    return result;
                }

                // The check runs inside the lock, so concurrent callers of this method are
                // serialized while it computes.
                result = RenderingDispatcherHelper.DoesContainDispatchableCodeUncached(textToProcess);
                // Once full, results for new texts are still returned but not stored, and no entry
                // is ever evicted; at 4096 entries every text not yet cached is recomputed on each
                // call.
                if (_dispatchableCodeChecksByText.Count < MaxDispatchableCodeCheckCacheEntries)
                    _dispatchableCodeChecksByText[textToProcess] = result;
                Statistics.RecordScriptDomAccess("render.dispatchableCheck", false);
                return result;
            }
        }

        private static PartialLookupKey makePartialLookupKey(string includeRelativeFilePath, Layout layout, int articleID, bool throwIfNotFound)
        {
            return new PartialLookupKey(
                includeRelativeFilePath ?? string.Empty,
                layout?.BaseFolderPath.FullName ?? string.Empty,
                articleID,
                throwIfNotFound);
        }

        private static ItemTemplateLookupKey makeItemTemplateLookupKey(string internalName, string articleStyleName)
        {
            return new ItemTemplateLookupKey(
                (internalName ?? string.Empty).ToLowerInvariant(),
                (articleStyleName ?? string.Empty).ToLowerInvariant());
        }
    }

    public static class RenderingContextSharedExtensions
    {
        public static LayoutScriptingController GetLayoutScriptingController(this RenderingContextShared renderingContextShared)
        {
            // Builds the controller on first use from the web project's layout and variant and the
            // shared script engine, stores it in ScriptEngineInfo and returns the stored one on
            // later calls; RenderingCentral must be set before that first call because it is
            // dereferenced without a check.
            return renderingContextShared.ScriptEngineInfo.LayoutScriptingController
                   ?? (renderingContextShared.ScriptEngineInfo.LayoutScriptingController =
                       new LayoutScriptingController(renderingContextShared.RenderingCentral.RenderEngineContext.WebProject.GetLayout(false), renderingContextShared.RenderingCentral.RenderEngineContext.WebProject.GetVariant(true),
                           renderingContextShared.ScriptEngineInfo.ScriptEngine));
        }

        public static CachedWebAttributeController GetAttributesCache(this RenderingContextShared renderingContextShared)
        {
            // Same lazy pattern: the factory result for the web project is kept in
            // AttributesCache, which can also be assigned directly through its setter.
            return renderingContextShared.AttributesCache
                   ?? (renderingContextShared.AttributesCache = CachedWebAttributeControllerFactory.Get(renderingContextShared.RenderingCentral.RenderEngineContext
                       .WebProject));
        }
    }
}
