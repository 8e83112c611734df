using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using MoreLinq.Extensions;
using Newtonsoft.Json.Linq;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.Common;
using NorvoFen.RuntimeBusinessLogic.Database;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Core;
using NorvoFen.RuntimeBusinessLogic.Layouts.Templates.Reading;
using NorvoFen.RuntimeBusinessLogic.Properties;
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Rendering.Supplemental;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Specialized.CssBackgroundImage;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Symlinks.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Scripting.Dom
{
    /// <summary>
    /// This is the scripting object that represents a web article within scripts.
    /// </summary>
	public sealed class WebArticleScriptObject : BaseScriptObject
    {
        private readonly WebArticle _associatedObject;
        /// <summary>
        /// Null until getCoreValues first runs. After that it holds the values with the calculated
        /// entries added and is never rebuilt.
        /// </summary>
        private StringObjectDictionary _coreValues;
        private WebParagraphScriptObject _paragraph;
        /// <summary>
        /// The lookup result may itself be null, so a separate flag records that it was computed.
        /// Testing the cached field for null would redo the lookup on every access when the article
        /// has no paragraph.
        /// </summary>
        private bool _paragraphCached;
        private WebPageScriptObject _page;
        private bool _pageCached;
        private WebParagraphColumnScriptObject _column;
        private bool _columnCached;
        private WebContainerScriptObject _container;
        private bool _containerCached;
        /// <summary>
        /// Keyed by the filter string from makeOverviewFilterKey with ordinal comparison, so
        /// filters differing only in case or whitespace are cached and queried separately. Entries
        /// live as long as this object, so repeated calls with the same filter run the query once.
        /// </summary>
        private readonly Dictionary<string, WebArticleCollectionScriptObject> _overviewArticlesByFilter =
            new Dictionary<string, WebArticleCollectionScriptObject>(StringComparer.Ordinal);
        private readonly Dictionary<string, WebArticleCollectionScriptObject> _multiplePageSelectionArticlesByFilter =
            new Dictionary<string, WebArticleCollectionScriptObject>(StringComparer.Ordinal);

        internal WebArticleScriptObject(RenderingContext renderingContext, WebArticle associatedObject)
            : base(renderingContext)
        {
            _associatedObject = associatedObject;
        }

        /// <summary>
        /// The identification string of this article as to be used within a link.
        /// </summary>
        public string url => new WebPageScriptObject(RenderingContext, _associatedObject.Page).url +
                             RenderingHelper.MakeAnchor(_associatedObject);

        /// <summary>
        /// The value of a corresponding widget.
        /// </summary>
        public object widgetValue(string valueName, object fallBack = null)
        {
            var widget = _associatedObject.GetStyle();
            return WebArticleScriptObjectTypeHelper.GetAsRealTypeForString(widget?.GetStyleValue(valueName) ??
                                                                           fallBack);
        }

        /// <summary>
        /// The value of a corresponding widget.
        /// </summary>
        public object widgetFieldValue(string fieldName, string valueName, object fallBack = null)
        {
            var widget = _associatedObject.GetStyle();
            // The first field whose name matches case-insensitively wins. fallBack is used when
            // the style, its field list, the field or the value is null.
            var field = widget?.FieldDefinitions?.FirstOrDefault(f => fieldName.EqualsNoCase(f.Name));
            var styleFieldValue = field?.GetStyleFieldValue(valueName) ?? fallBack;
            return WebArticleScriptObjectTypeHelper.GetAsRealTypeForString(styleFieldValue);
        }

        /// <summary>
        /// The last modification timestamp of this article.
        /// </summary>
        public DateTimeScriptObject modifyDate =>
            (DateTimeScriptObject)_associatedObject.ModifyDate;

        /// <summary>
        /// The specific headline of this article, with dispacting.
        /// </summary>
        public string headlineExpanded => doDispatch(headline);

        /// <summary>
        /// The specific headline of this article.
        /// </summary>
        public string headline => _associatedObject.Name ?? string.Empty;

        /// <summary>
        /// The cascading style sheets class.
        /// </summary>
        public string cssClass => _associatedObject.CssClass;

        /// <summary>
        /// The inline cascading style attributes.
        /// </summary>
        public string inlineCss => _associatedObject.InlineCss;

        /// <summary>
        /// The alignment of the headline.
        /// </summary>
        public string headlineAlign => _associatedObject.NameAlign ?? string.Empty;

        /// <summary>
        /// The level respectively the HTML heading HX tag in which the headline should be placed.
        /// </summary>
        public string headlineLevel => _associatedObject.NameLevel ?? string.Empty;

        /// <summary>
        /// The color of the headline.
        /// </summary>
        public string headlineColor => _associatedObject.NameColor ?? string.Empty;

        /// <summary>
        /// Returns whether this article is an implicit symbolic link.
        /// </summary>
        public bool implicitSymlink => _associatedObject.IsImplicitSymlink();

        /// <summary>
        /// Returns whether this article is a standalone symbolic link.
        /// </summary>
        public bool standaloneSymlink => _associatedObject.IsStandaloneSymlink();

        /// <summary>
        /// Returns whether this article is a symbolic link.
        /// </summary>
        public bool symlink => _associatedObject.IsSymlink;

        /// <summary>
        /// Returns whether this article is a symbolic link target.
        /// </summary>
        public bool symlinkTarget => _associatedObject.IsTarget;

        /// <summary>
        /// Returns the ID of the symbolic link target of this article or zero when this article is no link.
        /// </summary>
        public int symlinkTargetId => _associatedObject.TargetArticleID;

        /// <summary>
        /// Is this item in the specified area?
        /// </summary>
        /// <param name="name">the area name</param>
        public bool inArea(string name)
        {
            // Blank input, or an article with no resolved area name, never counts as a match.
            if (string.IsNullOrWhiteSpace(name)) return false;
            var myAreaName = _associatedObject.AreaNameIntelligent;
            if (string.IsNullOrWhiteSpace(myAreaName)) return false;
            // The requested name is normalized with BeautifyAreaName before the case-insensitive
            // comparison. The article's AreaNameIntelligent is compared as it stands.
            var check = WebArticle.BeautifyAreaName(name);
            return myAreaName.EqualsNoCase(check);
        }

        /// <summary>
        /// A specific value by a corresponding key. Otherwise fallBack.
        /// </summary>
        public object value(string key, object fallBack = null)
        {
            var values = getCoreValues();
            // A key that is present but holds null returns null, not fallBack.
            var result = values.ContainsKey(key) ? values[key] : fallBack;
            var resultTyped = WebArticleScriptObjectTypeHelper.GetAsRealType(result);
            return resultTyped;
        }

        /// <summary>
        /// A specific value by a corresponding key. Otherwise fallBack. The result is fully rendered.
        /// </summary>
        public object valueExpanded(string key, object fallBack = null, object makeAllRenderedUrlsAbsolute = null)
        {
            // Null means "not specified": the dispatch context keeps its current
            // MakeAllRenderedUrlsAbsolute setting instead of being forced to false.
            bool? makeAllRenderedUrlsAbsoluteValue =
                makeAllRenderedUrlsAbsolute != null ? ConvertHelper.ToBoolean(makeAllRenderedUrlsAbsolute) : null;
            var values = getCoreValues();
            var result = values.ContainsKey(key) ? values[key] : fallBack;
            // A value that is not a string is passed on as null because of the "as" cast. Strings
            // without dispatchable code come back unchanged.
            var doneResult = doDispatch(result as string, makeAllRenderedUrlsAbsoluteValue);
            var resultTyped = WebArticleScriptObjectTypeHelper.GetAsRealType(doneResult);
            return resultTyped;
        }

        /// <summary>
        /// A specific value by a corresponding key. Otherwise fallBack.
        /// </summary>
        public object valueRaw(string key, object fallBack = null)
        {
            var values = getCoreValues();
            // Returns the stored object without the type conversion that value() applies.
            return !values.ContainsKey(key) ? fallBack : values[key];
        }

        /// <summary>
        /// The specified tabular data of this article.
        /// </summary>
        public WebArticleTabularDataScriptObject tabular(string key)
        {
            var result = new WebArticleTabularDataScriptObject(RenderingContext, _associatedObject, key);
            return result;
        }

        /// <summary>
        /// The specified CSS background-image of this article.
        /// </summary>
        public WebArticleCssBackgroundImageScriptObject cssBackgroundImage(string key)
        {
            var result = new WebArticleCssBackgroundImageScriptObject(RenderingContext, _associatedObject, key);
            return result;
        }

        /// <summary>
        /// The specified CSS background-image of this article, extracted from a sequence to a single string.
        /// </summary>
        public WebArticleCssBackgroundImageSimpleScriptObject cssBackgroundImageSimple(string key)
        {
            var result = new WebArticleCssBackgroundImageSimpleScriptObject(RenderingContext, _associatedObject, key);
            return result;
        }

        /// <summary>
        /// The unique ID of this article.
        /// </summary>
        public int id => _associatedObject.ID;
        
        /// <summary>
        /// Overview articles. ONLY works with "articleOverviewWorker" styles!
        /// </summary>
        /// <param name="additionalFilterCondition">The as SQL WHERE clause to be included in the query</param>
        public WebArticleCollectionScriptObject getOverviewArticles(object additionalFilterCondition = null)
        {
            // Calling with no argument, null or Missing.Value yields the same empty key, so these
            // calls share one cache entry.
            var filterKey = makeOverviewFilterKey(additionalFilterCondition);
            // Cache hits and misses are both reported to RecordScriptDomAccess, with true meaning
            // the cached result was used.
            if (_overviewArticlesByFilter.TryGetValue(filterKey, out var hitToReturn))
            {
                RecordScriptDomAccess("article.overviewArticles", true);
                return hitToReturn;
            }
            
            RecordScriptDomAccess("article.overviewArticles", false);
            
            var co = _associatedObject.ArticleStyle.GetFieldDefinitionsDeepFlat()
                ?.FirstOrDefault(fieldDefinition => 
                    fieldDefinition.FieldType == StyleFieldType.WebArticleOverview);
            // Throws when the article's style has no overview field, instead of returning an empty
            // collection.
            if (co == null) throw new ZpRuntimeBusinessLogicException(Resources.WebPageItemScriptObject_GetWebArticleOverviewArticles_NoOverview);
            var fop = new WebArticleOverviewFilterCalculator(_associatedObject.WebProject, co, getCoreValues());
            // The filter key, not the raw argument, goes into the SQL, so a null argument
            // contributes an empty condition.
            var fullFilter = fop.GetFullSqlCode(filterKey);
            var items = _associatedObject.WebProject.ArticleManager.GetItemsBySql(fullFilter, PageActiveMode.Active);
            var result = new List<WebArticle>();
            if (items != null)
            {
                // The query asks for active items, and each one is also checked with IsItemActive
                // before it is kept.
                result.AddRange(items.Where(WebArticleManager.IsItemActive));
            }

            // Sorting by order position happens only when the filter calculator asks for it.
            // Otherwise the query's own order is kept.
            if (fop.WantSortByOrderPosition(out var descending))
            {
                result.FullSort(descending);
            }

            var resultToWrap = new WebArticleCollectionScriptObject(RenderingContext, result.ToList());
            // The wrapped list is cached under the key, so later calls return the same collection
            // instance.
            _overviewArticlesByFilter[filterKey] = resultToWrap;
            
            return resultToWrap;
        }

        /// <summary>
        /// Multiple page selection articles. ONLY works with "articleMultiplePageSelection" styles!
        /// </summary>
        /// <param name="additionalFilterCondition">The as SQL WHERE clause to be included in the query</param>
        public WebArticleCollectionScriptObject getMultiplePageSelectionArticles(object additionalFilterCondition = null)
        {
            var filterKey = makeOverviewFilterKey(additionalFilterCondition);
            if (_multiplePageSelectionArticlesByFilter.TryGetValue(filterKey, out var hitToReturn))
            {
                RecordScriptDomAccess("article.multiplePageSelectionArticles", true);
                return hitToReturn;
            }
            
            RecordScriptDomAccess("article.multiplePageSelectionArticles", false);
            
            // Unlike getOverviewArticles, a missing style or field list leads to the exception
            // below rather than a null dereference here.
            var co = _associatedObject?.ArticleStyle?.GetFieldDefinitionsDeepFlat()?.FirstOrDefault(fieldDefinition => 
                fieldDefinition.FieldType == StyleFieldType.MultiplePageSelection);
            if (co == null) throw new ZpRuntimeBusinessLogicException("Kein Mehrfach-Seitenauswahl-Stil gefunden.");
            var fop = new WebArticleOverviewFilterCalculator(_associatedObject?.WebProject, co, getCoreValues());
            var fullFilter = fop.GetFullSqlCode(filterKey);
            var items = _associatedObject?.WebProject.ArticleManager.GetItemsBySql(fullFilter, PageActiveMode.Active);
            var result = new List<WebArticle>();
            // When the query returns null, the result is an empty list.
            result.AddRange(items?.Where(WebArticleManager.IsItemActive) ?? Array.Empty<WebArticle>());

            if (fop.WantSortByOrderPosition(out var descending))
            {
                result.FullSort(descending);
            }
            
            var resultToWrap = new WebArticleCollectionScriptObject(RenderingContext, result.ToList());
            _multiplePageSelectionArticlesByFilter[filterKey] = resultToWrap;
            
            return resultToWrap;
        }

        /// <summary>
        /// Renders this article and its subsequent items.
        /// </summary>
        public string render(object makeAllRenderedUrlsAbsolute = null)
        {
            var ass = _associatedObject;
            var templateName = ass.ItemTemplateName;
            var widgetName = ass.StyleName;
            var shared = RenderingContext.Shared;
            // Templates are cached in the shared rendering state by template and widget name, so
            // all articles in one pass share a lookup. A freshly loaded template is stored as
            // returned, null included.
            if (!shared.TryGetItemTemplate(templateName, widgetName, out var template))
            {
                var templateManager =
                    new ItemTemplateManager(RenderingContext.Shared.RenderingCentral.ContentProvider);
                template = templateManager.GetItemTemplate(templateName, widgetName);
                shared.SetItemTemplate(templateName, widgetName, template);
            }

            // A missing template logs an error when a GUI is attached and renders as an empty
            // string rather than throwing.
            if (template == null)
            {
                var errorMessage = string.Format(Resources.ItemTemplateNotFoundSimple, templateName, widgetName);
                RenderingContext.Shared.RenderingCentral.RenderEngineContext.Gui?.LogError(errorMessage);
                return string.Empty;
            }

            bool? makeAllRenderedUrlsAbsoluteValue =
                makeAllRenderedUrlsAbsolute != null ? ConvertHelper.ToBoolean(makeAllRenderedUrlsAbsolute) : null;
            // This overload points the child context at the template's file path and this article,
            // so dispatched code in the template resolves against them.
            return doDispatch(template.TextCode, template.ReadFromFilePath, ass, makeAllRenderedUrlsAbsoluteValue);
        }

        /// <summary>
        /// The paragraph where this article is placed in.
        /// </summary>
        public WebParagraphScriptObject paragraph
        {
            get
            {
                if (_paragraphCached)
                {
                    RecordScriptDomAccess("article.paragraph", true);
                    return _paragraph;
                }

                RecordScriptDomAccess("article.paragraph", false);
                // The flag is set before the lookup, so a null paragraph is cached as null too.
                _paragraphCached = true;
                var item = _associatedObject.Paragraph;
                _paragraph = item == null ? null : new WebParagraphScriptObject(RenderingContext, item);
                return _paragraph;
            }
        }

        /// <summary>
        /// The page where this article is placed in.
        /// </summary>
        public WebPageScriptObject page
        {
            get
            {
                if (_pageCached)
                {
                    RecordScriptDomAccess("article.page", true);
                    return _page;
                }

                RecordScriptDomAccess("article.page", false);
                _pageCached = true;
                var item = _associatedObject.Page;
                return _page = item == null ? null : new WebPageScriptObject(RenderingContext, item);
            }
        }

        /// <summary>
        /// The paragraph column where this article is placed in.
        /// </summary>
        public WebParagraphColumnScriptObject column
        {
            get
            {
                if (_columnCached)
                {
                    RecordScriptDomAccess("article.column", true);
                    return _column;
                }

                RecordScriptDomAccess("article.column", false);
                _columnCached = true;
                var item = _associatedObject.ParagraphColumn;
                return _column = item == null ? null : new WebParagraphColumnScriptObject(RenderingContext, item);
            }
        }

        /// <summary>
        /// The container where this article is placed in.
        /// </summary>
        public WebContainerScriptObject container
        {
            get
            {
                if (_containerCached)
                {
                    RecordScriptDomAccess("article.container", true);
                    return _container;
                }

                RecordScriptDomAccess("article.container", false);
                _containerCached = true;
                var item = _associatedObject.Container;
                return _container = item == null ? null : new WebContainerScriptObject(RenderingContext, item);
            }
        }

        /// <summary>
        /// The name of the HTML area, the element with the ID, where this article is placed in.
        /// </summary>
        public string area => _associatedObject.AreaName;

        /// <summary>
        /// Returns whether this article is active, i.e. the current date time is between the start and end date and
        /// the item status is set to "active".
        /// </summary>
        public bool active => WebArticleManager.IsItemActive(_associatedObject);

        /// <summary>
        /// The name of the widget (un-intelligent for backward compatibility).
        /// </summary>
        public string widgetName
        {
            get
            {
                var sy = _associatedObject.GetStyle();
                // Falls back to the raw StyleName when the style cannot be resolved.
                return sy != null ? sy.UINameIntelligent : _associatedObject.StyleName;
            }
        }

        /// <summary>
        /// The internal, raw, name of the widget.
        /// </summary>
        public string widgetNameInternal
        {
            get
            {
                var sy = _associatedObject.GetStyle();
                return sy != null ? sy.Name : _associatedObject.StyleName;
            }
        }

        /// <summary>
        /// True only when the article's style resolves.
        /// </summary>
        public bool isAvailable => null != _associatedObject.GetStyle();

        #region Internals

        private string doDispatch(string textToProcess, bool? makeAllRenderedUrlsAbsolute = null)
        {
            var needsDispatching = RenderingDispatcherHelper.DoesContainDispatchableCode(textToProcess,
                RenderingContext?.Shared);
            // Text without dispatchable code is returned unchanged, which avoids cloning the
            // context for plain values.
            if (!needsDispatching) return textToProcess;

            // The override goes onto a child clone rather than onto this object's own
            // RenderingContext.
            var context = RenderingContext.CloneAsChild();
            if (makeAllRenderedUrlsAbsolute != null)
            {
                context.MakeAllRenderedUrlsAbsolute = makeAllRenderedUrlsAbsolute.Value;
            }
            var dispatcher = new RenderingDispatcher(context);
            return dispatcher.Process(textToProcess);
        }

        private string doDispatch(string textToProcess, string filePath, WebArticle article,
            bool? makeAllRenderedUrlsAbsolute = null)
        {
            var needsDispatching = RenderingDispatcherHelper.DoesContainDispatchableCode(textToProcess,
                RenderingContext?.Shared);
            if (!needsDispatching) return textToProcess;

            var context = RenderingContext.CloneAsChild()
                .SetFilePath(filePath)
                .SetArticle(article);
            if (makeAllRenderedUrlsAbsolute != null)
            {
                context.MakeAllRenderedUrlsAbsolute = makeAllRenderedUrlsAbsolute.Value;
            }
            var dispatcher = new RenderingDispatcher(context);
            return dispatcher.Process(textToProcess);
        }

        /// <summary>
        /// Returns null for a null article, so callers can wrap optional articles without checking
        /// first.
        /// </summary>
        internal static WebArticleScriptObject Construct(RenderingContext renderingContext, WebArticle article)
        {
            return article == null ? null : new WebArticleScriptObject(renderingContext, article);
        }

        private static string makeOverviewFilterKey(object additionalFilterCondition)
        {
            var result = additionalFilterCondition == null || additionalFilterCondition == Missing.Value
                ? string.Empty
                : additionalFilterCondition.ToString();
            // Guards against a ToString override returning null, so the key is never null.
            if (result == null) return string.Empty;
            return result;
        }

        private StringObjectDictionary getCoreValues()
        {
            if (_coreValues is not null)
            {
                RecordScriptDomAccess("article.values", true);
                return _coreValues;
            }
            
            RecordScriptDomAccess("article.values", false);
            // Computed once per script object. Later calls return the same dictionary, including
            // any changes made to it.
            _coreValues = addArtificials(_associatedObject.Values);
            return _coreValues;
        }

        /// <summary>
        /// The calculated background-image entries go into the dictionary passed in, and that same
        /// instance is returned. Assets are resolved to their working-copy path, with an empty
        /// string when there is none.
        /// </summary>
        private StringObjectDictionary addArtificials(StringObjectDictionary values)
        {
            CssBackgroundImageSelectController.CheckAddCalculated(values, _associatedObject.WebProject, 
                asset =>
                {
                    var imageHere = new WebImageAssetScriptObject(RenderingContext, asset);
                    return imageHere.workingCopyPath ?? string.Empty;
                });
            return values;
        }
        
        #endregion
    }
}
