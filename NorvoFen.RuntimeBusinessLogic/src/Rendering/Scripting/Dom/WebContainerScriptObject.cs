/*
 * Exposes a page container to scripts: its identity, CSS and symlink flags, its stored values, its
 * paragraphs and its articles. Values are read from a dictionary that is built on first use:
 * getCoreValues takes the container's own Values and passes it through
 * CssBackgroundImageSelectController to add calculated entries, then caches it. The article
 * collection is also cached after the first access. It is filtered by the active mode worked out
 * from the current output flavor and the project.
 */
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Rendering.InputOutputContexts;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Specialized.CssBackgroundImage;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Containers.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Symlinks.Core;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Scripting.Dom;

public sealed class WebContainerScriptObject : BaseScriptObject
{
    private readonly WebContainer _associatedObject;
    /// <summary>
    /// Holds the same dictionary instance as the container's Values, so any calculated entries
    /// added on first use live in the container's own dictionary, not in a copy.
    /// </summary>
    private StringObjectDictionary _coreValues;
    internal WebContainerScriptObject(RenderingContext renderingContext, WebContainer associatedObject)
        : base(renderingContext)
    {
        _associatedObject = associatedObject;
    }

    public string area
    {
        get
        {
            return _associatedObject.AreaName;
        }
    }

    public int id
    {
        get
        {
            return _associatedObject.ID;
        }
    }

    public string cssClass
    {
        get
        {
            return _associatedObject.CssClass;
        }
    }

    public string inlineCss
    {
        get
        {
            return _associatedObject.InlineCss;
        }
    }

    public bool implicitSymlink
    {
        get
        {
            return _associatedObject.IsImplicitSymlink();
        }
    }

    public bool standaloneSymlink
    {
        get
        {
            return _associatedObject.IsStandaloneSymlink();
        }
    }

    public bool symlink
    {
        get
        {
            return _associatedObject.IsSymlink;
        }
    }

    public bool symlinkTarget
    {
        get
        {
            return _associatedObject.IsTarget;
        }
    }

    public int symlinkTargetId
    {
        get
        {
            return _associatedObject.TargetContainerID;
        }
    }

    /// <summary>
    /// The fallback is used only when the key is missing; a key that is present with a null value
    /// returns null.
    /// </summary>
    public object valueRaw(string key, object fallBack = null)
    {
        if (!(getCoreValues().ContainsKey(key)))
        {
            return fallBack;
        }
        return getCoreValues()[key];
    }

    /// <summary>
    /// Unlike valueRaw, the fallback is also type-converted here, so a fallback of "5" can come
    /// back as a number.
    /// </summary>
    public object value(string key, object fallBack = null)
    {
        return WebArticleScriptObjectTypeHelper.GetAsRealType(getCoreValues().ContainsKey(key) ? getCoreValues()[key] : fallBack);
    }

    public WebParagraphCollectionScriptObject paragraphs
    {
        get
        {
            return new WebParagraphCollectionScriptObject(RenderingContext, _associatedObject.Paragraphs);
        }
    }

    /// <summary>
    /// A non-string stored value or fallback becomes null through the as cast before dispatch.
    /// </summary>
    public object valueExpanded(string key, object fallBack = null)
    {
        var toUse = getCoreValues().ContainsKey(key) ? getCoreValues()[key] : fallBack;

        return WebArticleScriptObjectTypeHelper.GetAsRealType(doDispatch(toUse as string));

    }

    /// <summary>
    /// A new wrapper is created on each call, bound to this container and the given key.
    /// </summary>
    public WebArticleCssBackgroundImageScriptObject cssBackgroundImage(string key)
    {
        return new WebArticleCssBackgroundImageScriptObject(RenderingContext, _associatedObject, key);
    }

    public WebArticleCssBackgroundImageSimpleScriptObject cssBackgroundImageSimple(string key)
    {
        return new WebArticleCssBackgroundImageSimpleScriptObject(RenderingContext, _associatedObject, key);
    }

    private WebArticleCollectionScriptObject _articles;

    /// <summary>
    /// Built once, then cached. The active mode comes from the output flavor and the project. In
    /// Active mode the list is filtered again through WebArticleManager.IsItemActive.
    /// </summary>
    public WebArticleCollectionScriptObject articles
    {
        get
        {
            if (_articles == null)
            {
                var active = ActiveModeCalculator.CalculateActiveMode(RenderingContext.CurrentlyRenderedOutputFlavor, _associatedObject.WebProject);
                var list = _associatedObject.GetArticles(active);

                if (active == ArticleActiveMode.Active)
                {
                    list = list.Where(WebArticleManager.IsItemActive).ToList();
                }

                _articles = new WebArticleCollectionScriptObject(RenderingContext, list);
            }


            return _articles;
        }
    }

    /// <summary>
    /// Reading this builds and caches the articles collection if it has not been built yet.
    /// </summary>
    public bool hasArticles
    {
        get
        {
            return articles.count > 0;
        }
    }

    /// <summary>
    /// Returns an empty string whatever the argument.
    /// </summary>
    public string render(object makeAllRenderedUrlsAbsolute = null)
    {
        return string.Empty;
    }

    private StringObjectDictionary getCoreValues()
    {
        return _coreValues ?? (_coreValues = addArtificials(_associatedObject.Values));
    }
    private StringObjectDictionary addArtificials(StringObjectDictionary values)
    {
        // The callback turns an image asset into its working-copy path through a
        // WebImageAssetScriptObject in this rendering context.
        CssBackgroundImageSelectController.CheckAddCalculated(values, _associatedObject.WebProject, asset =>
        {
            var script = new WebImageAssetScriptObject(RenderingContext, asset);
            return script.workingCopyPath;
        });
        return values;
    }

    private string doDispatch(string textToProcess)
    {
        if (!RenderingDispatcherHelper.DoesContainDispatchableCode(textToProcess, RenderingContext?.Shared))
        {
            return textToProcess;
        }
        var dispatcher = new RenderingDispatcher(RenderingContext.CloneAsChild());
        return dispatcher.Process(textToProcess);
    }
}
