#region Using

using System.Linq;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Rendering.InputOutputContexts;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Specialized.CssBackgroundImage;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Symlinks.Core;

#endregion

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Scripting.Dom
{
    /// <summary>
    /// Represents a paragraph column as scripting object.
    /// </summary>
    public sealed class WebParagraphColumnScriptObject : BaseScriptObject
    {
        #region Fields

        private readonly WebParagraphColumn _associatedObject;
        private StringObjectDictionary _coreValues;
        private WebArticleCollectionScriptObject _articles;
        #endregion

        #region Private & Internal methods

        internal WebParagraphColumnScriptObject(RenderingContext renderingContext, WebParagraphColumn associatedObject)
            : base(renderingContext)
        {
            _associatedObject = associatedObject;
        }

        #endregion

        #region Methods & Properties

        /// <summary>
        /// Gets the page this paragraph column is contained in.
        /// </summary>
        public WebPageScriptObject page
        {
            get
            {
                // A new wrapper is created on every read, so two reads give different objects for
                // the same page.
                var page = _associatedObject.Page;
                if (page != null)
                {
                    return new WebPageScriptObject(RenderingContext, page);
                }
                return null;
            }
        }


        /// <summary>
        /// Gets the container this paragraph column is contained in.
        /// </summary>
        public WebContainerScriptObject container
        {
            get
            {
                var container = _associatedObject.Container;
                if (container != null)
                {
                    return new WebContainerScriptObject(RenderingContext, container);
                }
                return null;
            }
        }

        /// <summary>
        /// Gets the paragraph this paragraph column is contained in.
        /// </summary>
        public WebParagraphScriptObject paragraph
        {
            get
            {
                var paragraph = _associatedObject.Paragraph;
                if (paragraph != null)
                {
                    return new WebParagraphScriptObject(RenderingContext, paragraph);
                }
                return null;
            }
        }

        public WebArticleCollectionScriptObject articles
        {
            get
            {
                // The filtered article list is cached for the lifetime of this object. The active
                // mode is therefore fixed by the output flavor that was current on first access.
                if (_articles == null)
                {
                    var mode = ActiveModeCalculator.CalculateActiveMode(RenderingContext.CurrentlyRenderedOutputFlavor, _associatedObject.WebProject);
                    var articles = _associatedObject.GetArticles(mode);
                    // In Active mode the articles are filtered again per item with IsItemActive,
                    // on top of whatever GetArticles(mode) already returned.
                    if (mode == ArticleActiveMode.Active)
                    {
                        articles = articles.Where(e => WebArticleManager.IsItemActive(e)).ToList();
                    }

                    _articles = new WebArticleCollectionScriptObject(RenderingContext, articles);
                }
                return _articles;
            }
        }

        /// <summary>
        /// Gets a value that indicates if this paragraph column is a symlink that is only there 
        /// implicitly for linkage purposes and normally is never rendered as a paragraph column directly (be it as an opening tag or content, 
        /// i.e., through <see cref="RenderingContextExtensions.CallSubContent(RenderingContext, int)"/>).
        /// </summary>
        /// <remarks>
        /// For more information, see documentation.
        /// </remarks>
        public bool implicitSymlink => _associatedObject.IsImplicitSymlink();


        /// <summary>
        /// Gets a value that indicates if this paragraph column is a symlink that is always rendered the like classical ParagraphColumn.
        /// </summary>
        /// <remarks>
        /// For more information, see documentation.
        /// </remarks>
        public bool standaloneSymlink => _associatedObject.IsStandaloneSymlink();


        /// <summary>
        /// Gets a value that indicates if this paragraph column is any kind of symlink.
        /// </summary>
        public bool symlink => _associatedObject.IsSymlink;


        /// <summary>
        /// Gets a value that indicates if this paragraph column is a symlink target.
        /// </summary>
        public bool symlinkTarget => _associatedObject.IsTarget;

        /// <summary>
        /// Gets the ID of the paragraph column that is the symlinkTarget of this symlink.
        /// </summary>
        public int symlinkTargetId => _associatedObject.TargetParagraphColumnID;

        /// <summary>
        /// Gets a value that indicates if there are any articles in this paragraph column.
        /// </summary>
        public bool hasArticles => articles.count > 0;

        /// <summary>
        /// Gets the ID of this paragraph column.
        /// </summary>
        public int id => _associatedObject.ID;


        /// <summary>
        /// Gets the area name of this paragraph column.
        /// </summary>
        public string area => _associatedObject.AreaName;


        /// <summary>
        /// Gets the CSS class(es) specified for this paragraph column.
        /// </summary>
        public string cssClass => _associatedObject.CssClass;


        /// <summary>
        /// Gets the inline CSS styles specified for this paragraph column.
        /// </summary>
        public string inlineCss => _associatedObject.InlineCss;


        /// <summary>
        /// Gets a <see cref="string"/> value found in the raw values for this paragraph column. Please note that no dispatching is performed.
        /// </summary>
        /// <param name="key">The name of the key set.</param>
        /// <param name="fallBack">The value to use instead if the key is not set.</param>
        /// <returns>
        /// Returns the result from the underlying database, or the fallback value if unset.
        /// </returns>
        public object valueRaw(string key, object fallBack = null)
        {
            // Values come from the same cached dictionary as value and valueExpanded, including
            // the calculated background entries. A key that is present but holds null returns
            // null, not the fallback.
            var values = getCoreValues();
            return values.ContainsKey(key) ? values[key] : fallBack;
        }


        /// <summary>
        /// Gets a value found in the values for this paragraph column, converted to its real type. 
        /// </summary>
        /// <param name="key">The name of the key set.</param>
        /// <param name="fallBack">The value to use instead if the key is not set.</param>
        /// <returns>
        /// Returns the result from the underlying database, or the fallback value if unset.
        /// </returns>
        public object value(string key, object fallBack = null)
        {
            var values = getCoreValues();
            var result = values.ContainsKey(key) ? values[key] : fallBack;
            // The fallback also goes through the real-type conversion, so a fallback passed as a
            // string can come back as a different type.
            return WebArticleScriptObjectTypeHelper.GetAsRealType(result);
        }


        /// <summary>
        /// Gets a value found in the values (including dispatching) for this paragraph column. 
        /// </summary>
        /// <param name="key">The name of the key set.</param>
        /// <param name="fallBack">The value to use instead if the key is not set.</param>
        /// <returns>
        /// Returns the result from the underlying database, or the fallback value if unset.
        /// </returns>
        public object valueExpanded(string key, object fallBack = null)
        {
            var values = getCoreValues();
            var result = values.ContainsKey(key) ? values[key] : fallBack;
            // Only string values are dispatched. A non-string stored value, or a non-string
            // fallback, becomes null through the as cast.
            var dispatched = doDispatch(result as string);

            return WebArticleScriptObjectTypeHelper.GetAsRealType(dispatched);
        }

        /// <summary>
        /// Gets a <see cref="WebArticleCssBackgroundImageScriptObject"/> from a CSS key set.
        /// </summary>
        /// <param name="key">The name of the key set to be used for background info extraction.</param>
        /// <returns>
        /// Returns an object that represents the CSS background info.
        /// </returns>
        public WebArticleCssBackgroundImageScriptObject cssBackgroundImage(string key)
        {
            return new WebArticleCssBackgroundImageScriptObject(RenderingContext, _associatedObject, key);
        }

        public WebArticleCssBackgroundImageSimpleScriptObject cssBackgroundImageSimple(string key)
        {
            return new WebArticleCssBackgroundImageSimpleScriptObject(RenderingContext, _associatedObject, key);
        }
        #endregion

        #region Private methods
        private string doDispatch(string textToProcess)
        {
            // Text with no dispatchable code is returned unchanged, which skips building a child
            // context and a dispatcher.
            if (!RenderingDispatcherHelper.DoesContainDispatchableCode(textToProcess, RenderingContext?.Shared))
            {
                return textToProcess;
            }
            // A child clone of the context is used, so processing this text works on a derived
            // context instead of the one rendering this column.
            var dispatcher = new RenderingDispatcher(RenderingContext.CloneAsChild());
            return dispatcher.Process(textToProcess);
        }

        private StringObjectDictionary getCoreValues()
        {
            // The first call adds the calculated entries into the dictionary returned by Values
            // and keeps that reference. Later calls reuse it without recalculating.
            return _coreValues ?? (_coreValues = addArtificials(_associatedObject.Values));
        }

        #endregion

        /// <summary>
        /// Mutates the given dictionary in place and returns that same instance.
        /// </summary>
        private StringObjectDictionary addArtificials(StringObjectDictionary values)
        {
            // The callback turns a selected image asset into its working-copy path, so the
            // calculated background values hold script-visible paths rather than asset objects.
            CssBackgroundImageSelectController.CheckAddCalculated(values, _associatedObject.WebProject, asset =>
            {
                var assetScriptObject = new WebImageAssetScriptObject(RenderingContext, asset);
                return assetScriptObject.workingCopyPath;
            });
            return values;
        }
    }
}
