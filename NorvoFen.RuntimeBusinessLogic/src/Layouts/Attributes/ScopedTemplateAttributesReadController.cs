/*
 * Collects the attributes visible to one layout scope from several sources and merges them into a
 * single list without duplicate names. ReadAllAttributes walks the sources in a fixed order:
 * article styles in use, the layout, the variant, injected layouts and shared widget folders.
 * addRange keeps the first attribute seen for each name, so earlier sources win. The merged list
 * is stored in the context's memory cache, when one exists, under a key built from the project
 * folder and the search context.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ralvenor.VoyagerLibrary.Common.IO;
using ZetaShortPaths;
using NorvoFen.RuntimeBase.Caching;
using NorvoFen.RuntimeBase.Collections;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.Layouts.Core;
using NorvoFen.RuntimeBusinessLogic.Layouts.Scopes;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles;
using NorvoFen.RuntimeBusinessLogic.Layouts.Variants;
using NorvoFen.RuntimeBusinessLogic.Webbing.Attributes;
using StyleCompatibilityAdapters = NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles.StyleCompatibilityAdapters;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Attributes
{
    public sealed class ScopedTemplateAttributesReadController
    {
        private readonly FolderScopeSearchContext _searchContext;

        /// <summary>
        /// A context without a layout is rejected here, so every instance has a layout to read.
        /// </summary>
        public ScopedTemplateAttributesReadController(FolderScopeSearchContext searchContext)
        {
            if (searchContext.Layout == null)
            {
                throw new ArgumentNullException(nameof(searchContext), "Kein Layout angegeben.");
            }
            _searchContext = searchContext;
        }

        public IEnumerable<WebAttribute> ReadAllAttributes(Cancelable cancelable = null)
        {
            // Two controllers whose contexts give the same project folder and layout-preferring
            // key read the same cached list.
            var key = MemCacheHelper.MakeKey("ReadAllAttributes",
                _searchContext.WebProject.BaseFolderPath, 
                _searchContext.MakeKeyPreferLayout());

            // Without a caching environment the lookup is skipped and the list is rebuilt on every
            // call.
            var cachedAttributes = _searchContext.CachingEnvironment?.MemCacheManager.GetData(key) as List<WebAttribute>;
            if (cachedAttributes != null)
            {
                return cachedAttributes;
            }

            var result = new List<WebAttribute>();

            // seems first the data styles are collected and overwriting class attributes from widgets and layouts
            var styleManager = _searchContext.WebProject.StyleManager;
            // The style step runs only when at least one style name is in use, and null entries
            // from the lookup are skipped.
            var styleNames = styleManager.GetAllUsedStyleNames();
            if (styleNames.Length > 0)
            {
                cancelable.CheckThrowCancel();
                var styles = styleManager.GetArticleStylesByNames(styleNames, StyleCompatibilityAdapters.LegacyInMemoryAdapterBehavior.Run).ToArray();
                if (styles.Any())
                {
                    foreach (var style in styles)
                    {
                        cancelable.CheckThrowCancel();
                        if (style != null)
                        {
                            addRange(result, style.Attributes);
                        }
                    }
                }
            }


            if (_searchContext.Layout != null)
            {
                cancelable.CheckThrowCancel();
                addRange(result, getLayoutAttributes(_searchContext.Layout));
            }

            if (_searchContext.Variant != null)
            {
                cancelable.CheckThrowCancel();
                addRange(result, getVariantAttributes(_searchContext.Variant));
            }

            cancelable.CheckThrowCancel();
            addRange(result, getInjectedLayoutAttributes(_searchContext));

            cancelable.CheckThrowCancel();
            addRange(result, getSharedAttributes());

            _searchContext.CachingEnvironment?.MemCacheManager.SetData(key, result);

            return result;
        }

        // addRange while respecting sort order
        private static void addRange(ICollection<WebAttribute> result, IEnumerable<WebAttribute> attributes)
        {
            foreach (var attribute in attributes)
            {
                // Matching is case-insensitive by name, so an attribute named Color from a style
                // hides a later color from the layout; duplicates within one batch are also
                // dropped after the first.
                if (result.None(a => a.Name.EqualsNoCase(attribute.Name)))
                {
                    result.Add(attribute);
                }
            }
        }

        private static IEnumerable<WebAttribute> getInjectedLayoutAttributes(FolderScopeSearchContext searchContext)
        {
            var searchHelper = new FolderScopeSearchHelper(searchContext);

            // Local-first order means an injected layout closer to the scope adds its attributes
            // before more global ones and so wins in addRange.
            var folders = searchHelper.GetFolders(FolderKind.InjectedLayout, FolderSortOrder.LocalFirst);
            var result = new List<WebAttribute>();
            // Each scope folder's child folders are flattened, and only existing ones that pass
            // the layout-path check are opened as layouts.
            foreach (var f in folders.Folders.SelectMany(f => f.Folders).Where(f => f.Exists))
            {
                if (LayoutFileHelper.IsValidLayoutPath(new ZspFileOrDirectoryInfo(f.FullName)))
                {
                    var layout = new Layout(f);
                    result.AddRange(layout.Configuration.Attributes);
                }
            }
            return result;
        }

        private IEnumerable<WebAttribute> getSharedAttributes()
        {
            var result = new List<WebAttribute>();
            var searchHelper = new FolderScopeSearchHelper(_searchContext);
            // Global-first order puts global shared attributes ahead of local ones, so for a
            // repeated name the global definition is the one addRange keeps.
            var folders = searchHelper.GetFolders(FolderKind.Widgets, FolderSortOrder.GlobalFirst);
            foreach (var ff in folders.Folders)
            {
                foreach (var fff in ff.Folders.SelectMany(f => f.Exists ? f.SafeGetDirectories("_shared") : Array.Empty<DirectoryInfo>()).Where(f => f.Exists))
                {
                    // A _shared folder without attributes.json adds nothing, because the file
                    // loader returns an empty list for a missing file.
                    var attributesFile = fff.CombineFile("attributes.json");
                    result.AddRange(AttributesLoader.LoadAttributes(attributesFile));
                }
            }
            return result;
        }

        private IEnumerable<WebAttribute> getLayoutAttributes(Layout layout)
        {
            return layout.Configuration.Attributes;
        }

        private IEnumerable<WebAttribute> getVariantAttributes(LayoutVariant variant)
        {
            return variant.Attributes;
        }


    }
}
