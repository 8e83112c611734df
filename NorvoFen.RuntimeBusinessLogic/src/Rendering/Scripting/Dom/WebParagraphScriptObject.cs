#region Using

using System.Linq;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Rendering.InputOutputContexts;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Specialized.CssBackgroundImage;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Symlinks.Core;

#endregion


namespace NorvoFen.RuntimeBusinessLogic.Rendering.Scripting.Dom
{
    /// <summary>
    /// Represents a paragraph as scripting object.
    /// </summary>
    public sealed class WebParagraphScriptObject : BaseScriptObject
    {
        #region Fields

        private readonly WebParagraph _associatedObject;
        private StringObjectDictionary _coreValues;
        private WebArticleCollectionScriptObject _articles;

        #endregion

        #region Private & Internal methods

        internal WebParagraphScriptObject(RenderingContext renderingContext, WebParagraph associatedObject)
            : base(renderingContext)
        {
            _associatedObject = associatedObject;
        }

        #endregion

        #region Methods & Properties

        /// <summary>
        /// Gets the ID of the paragraph.
        /// </summary>
        public int id => _associatedObject.ID;


        /// <summary>
        /// Gets name of the area.
        /// </summary>
        public string area => _associatedObject.AreaName;


        /// <summary>
        /// Gets all the articles in this paragraph as a collection.
        /// </summary>
        public WebArticleCollectionScriptObject articles
        {
            get
            {
                // The article list is built once per script object and then reused. Its active
                // mode is taken from the output flavor current at first access.
                if (_articles == null)
                {
                    var mode = ActiveModeCalculator.CalculateActiveMode(RenderingContext.CurrentlyRenderedOutputFlavor, _associatedObject.WebProject);
                    var articles = _associatedObject.GetArticles(mode);
                    // Active mode adds a per-article IsItemActive filter after GetArticles(mode)
                    // returns.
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
        /// Gets a value that indicates if this paragraph is a symlink that is only there 
        /// implicitly for linkage purposes and normally is never rendered as a paragraph directly (be it as an opening tag or content, 
        /// i.e., through <see cref="RenderingContextExtensions.CallSubContent(RenderingContext, int)"/>).
        /// </summary>
        /// <remarks>
        /// For more information, see documentation.
        /// </remarks>
        public bool implicitSymlink => _associatedObject.IsImplicitSymlink();


        /// <summary>
        /// Gets a value that indicates if this paragraph is a symlink that is always rendered the like classical Paragraph.
        /// </summary>
        /// <remarks>
        /// For more information, see documentation.
        /// </remarks>
        public bool standaloneSymlink => _associatedObject.IsStandaloneSymlink();


        /// <summary>
        /// Gets a value that indicates if this paragraph a symlink.
        /// </summary>
        // ReSharper disable once InconsistentNaming
        public bool symlink => _associatedObject.IsSymlink;


        /// <summary>
        /// Gets a value that indicates if this paragraph is a symlink target.
        /// </summary>
        public bool symlinkTarget => _associatedObject.IsTarget;

        /// <summary>
        /// Gets the ID of the paragraph that is the symlinkTarget of this symlink.
        /// </summary>
        public int symlinkTargetId => _associatedObject.TargetParagraphID;

        /// <summary>
        /// Gets a value that indicates if there are any articles in this paragraph.
        /// </summary>
        public bool hasArticles => articles.count > 0;


        /// <summary>
        /// Gets the CSS class(es) specified for this paragraph.
        /// </summary>
        public string cssClass => _associatedObject.CssClass;


        /// <summary>
        /// Gets the inline CSS styles specified for this paragraph.
        /// </summary>
        public string inlineCss => _associatedObject.InlineCss;


        /// <summary>
        /// Gets the page this paragraph is contained in.
        /// </summary>
        public WebPageScriptObject page
        {
            get
            {
                var page = _associatedObject.Page;
                if (page != null)
                {
                    return new WebPageScriptObject(RenderingContext, page);
                }
                return null;
            }
        }


        /// <summary>
        /// Gets the container this paragraph is contained in.
        /// </summary>
        public WebContainerScriptObject container
        {
            get
            {
                // The null-conditional only guards this getter. The other members dereference
                // _associatedObject without a check.
                var container = _associatedObject?.Container;
                if (container != null)
                {
                    return new WebContainerScriptObject(RenderingContext, container);
                }
                return null;
            }
        }


        /// <summary>
        /// Gets a <see cref="string"/> value found in the raw values for this paragraph. Please note that no dispatching is performed.
        /// </summary>
        /// <param name="key">The name of the key set.</param>
        /// <param name="fallBack">The value to use instead if the key is not set.</param>
        /// <returns>
        /// Returns the result from the underlying database, or the fallback value if unset.
        /// </returns>
        public object valueRaw(string key, object fallBack = null)
        {
            // Raw access, with no dispatch and no type conversion. A present key that holds null
            // returns null rather than the fallback.
            var values = getCoreValues();
            return values.ContainsKey(key) ? values[key] : fallBack;
        }


        /// <summary>
        /// Gets a value found in the values for this paragraph, converted to its real type. 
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
            // The fallback is converted through GetAsRealType too, not only the stored values.
            return WebArticleScriptObjectTypeHelper.GetAsRealType(result);
        }


        /// <summary>
        /// Gets a value found in the values (including dispatching) for this paragraph. 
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
            // Non-string values, including non-string fallbacks, reach the dispatcher as null
            // because of the as cast.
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


        /// <summary>
        /// Gets all the paragraph columns in this paragraph as a collection.
        /// </summary>
        public WebParagraphColumnCollectionScriptObject columns
        {
            get
            {
                // Unlike articles, this is rebuilt on every read: the query runs again and new
                // wrappers are created each time.
                return new WebParagraphColumnCollectionScriptObject(
                    RenderingContext,
                    _associatedObject.WebProject.ParagraphColumnManager.GetParagraphColumns(_associatedObject.ID, ActiveModeCalculator.CalculateActiveMode(RenderingContext.CurrentlyRenderedOutputFlavor, _associatedObject.WebProject))
                    );
            }
        }

        #endregion

        #region Private methods
        private string doDispatch(string textToProcess)
        {
            // Dispatch is skipped when the text holds no dispatchable code, so plain text is
            // returned as is.
            if (!RenderingDispatcherHelper.DoesContainDispatchableCode(textToProcess, RenderingContext?.Shared))
            {
                return textToProcess;
            }
            // Processing runs in a child clone of the rendering context, not in the context of
            // this paragraph itself.
            var dispatcher = new RenderingDispatcher(RenderingContext.CloneAsChild());
            return dispatcher.Process(textToProcess);
        }

        private StringObjectDictionary getCoreValues()
        {
            // The calculated entries are added into the Values dictionary once, and that same
            // dictionary is cached for every later read.
            return _coreValues ?? (_coreValues = addArtificials(_associatedObject.Values));
        }

        #endregion
        private StringObjectDictionary addArtificials(StringObjectDictionary values)
        {
            // Calculated background entries get the working-copy path of the selected image asset.
            CssBackgroundImageSelectController.CheckAddCalculated(values, _associatedObject.WebProject, asset =>
            {
                var assetScriptObject = new WebImageAssetScriptObject(RenderingContext, asset);
                return assetScriptObject.workingCopyPath;
            });
            return values;
        }
    }
}
