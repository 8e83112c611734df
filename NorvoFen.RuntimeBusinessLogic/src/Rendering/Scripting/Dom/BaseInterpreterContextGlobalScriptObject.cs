/*
 * Acts as the global context object a script engine sees under the name "context". It gives
 * scripts the nesting depth, keyed parameters, and lazily built wrappers for the article, page,
 * project folder, project, system and shop, plus a write method that appends text to the script
 * result. The wrappers are cached per RenderingContext; assigning a new context drops them all, so
 * the next access rebuilds them from the new context. Article, page and project folder accesses
 * are reported to the shared statistics as cache hits or misses.
 */
using NorvoFen.JavaScriptEngineRunner;
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Shop.Controllers.Primary;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Scripting.Dom
{
    public sealed class BaseInterpreterContextGlobalScriptObject
    {
        private RenderingContext _context;
        private IJsRunner _engine;
        private WebArticleScriptObject _article;
        private bool _articleCached;
        private WebPageScriptObject _page;
        private bool _pageCached;
        private WebProjectFolderScriptObject _projectFolder;
        private bool _projectFolderCached;
        private WebProjectScriptObject _project;
        private SystemScriptObject _system;
        private ShopScriptObject _shop;

        internal RenderingContext RenderingContext
        {
            get => _context;
            set
            {
                _context = value;
                // Without this, wrappers built from the previous context would keep being returned
                // after the context changes.
                clearCachedShortcuts();
            }
        }

        internal void AddToScriptEngine(IJsRunner engine)
        {
            this._engine = engine;
            if (engine != null)
            {
                // The generated run string calls context.write, which reaches this instance
                // through this registration.
                engine.AddHostObject("context", this);
            }
        }

        public int nestingDepth => RenderingContext?.GetNestingDepth() ?? 0;

        public object param(int key, object fallBack = null)
        {
            // The null-conditional chain yields a bool?, and a null context or value map gives
            // null. Null is not true, so fallBack is returned, just as for a missing key.
            return RenderingContext?.Values?.TryGetValue(key, out object value) != true ? fallBack : value;
        }

        public WebArticleScriptObject article
        {
            get
            {
                if (_articleCached)
                {
                    recordScriptDomAccess("context.article", cacheHit: true);
                    return _article;
                }

                recordScriptDomAccess("context.article", cacheHit: false);
                // The flag, not the field, marks the cache, so a null result for a context without
                // an article is also cached and is not rebuilt on each access.
                _articleCached = true;
                _article = _context?.Article == null
                    ? null
                    : WebArticleScriptObject.Construct(_context, _context.Article);
                return _article;
            }
        }

        public WebPageScriptObject page
        {
            get
            {
                if (_pageCached)
                {
                    recordScriptDomAccess("context.page", cacheHit: true);
                    return _page;
                }

                recordScriptDomAccess("context.page", cacheHit: false);
                _pageCached = true;
                _page = _context?.Page == null ? null : new WebPageScriptObject(_context, _context.Page);
                return _page;
            }
        }

        public WebProjectFolderScriptObject projectFolder
        {
            get
            {
                if (_projectFolderCached)
                {
                    recordScriptDomAccess("context.projectFolder", cacheHit: true);
                    return _projectFolder;
                }

                recordScriptDomAccess("context.projectFolder", cacheHit: false);
                _projectFolderCached = true;
                _projectFolder = _context?.Page?.ProjectFolder == null
                    ? null
                    : new WebProjectFolderScriptObject(_context, _context.Page.ProjectFolder);
                return _projectFolder;
            }
        }

        /// <summary>
        /// Unlike article, these wrappers use ?? on the field. Each is always constructed non-null,
        /// so it is built once per context, even when the web project is null.
        /// </summary>
        public WebProjectScriptObject project =>
            _project ?? (_project =
                new WebProjectScriptObject(_context, _context?.Shared?.RenderingCentral?.RenderEngineContext?.WebProject));

        public SystemScriptObject system => _system ?? (_system = new SystemScriptObject(_context));

        public ShopScriptObject shop => _shop ?? (_shop = new ShopScriptObject(_context));

        public void write(object text = null)
        {
            // Nothing is written when there is no context or no ScriptEngineInfo.
            RenderingContext?.ScriptEngineInfo?.ScriptEngineResult.Append(WebArticleScriptObjectTypeHelper.ToStringIntelligent(text));
        }

        private void clearCachedShortcuts()
        {
            _article = null;
            _articleCached = false;
            _page = null;
            _pageCached = false;
            _projectFolder = null;
            _projectFolderCached = false;
            _project = null;
            _system = null;
            _shop = null;
        }

        private void recordScriptDomAccess(string operationName, bool cacheHit)
        {
            _context?.Shared?.Statistics.RecordScriptDomAccess(operationName, cacheHit);
        }
    }
}
