/*
 * Carries the per-call rendering state: the page, article and file being rendered, the output
 * flavor, the URL mode and a per-context value map. It also holds a reference to one
 * RenderingContextShared that keeps caches and statistics for the whole run. Nested rendering
 * creates child contexts with CloneAsChild, which keeps the shared object and links back through
 * ParentContext. Walking that chain gives the nesting depth that CheckNestingDepth compares
 * against RenderingHelper.MaxDepth. The Set extensions mutate a context in place and return it so
 * they can be chained after a clone, and Cleanup hands off to the shared script engine
 * information.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Newtonsoft.Json;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Rendering.Scripting.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Core
{
    /// <summary>
    /// Stores information that is known on rendering time.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("Depth = {DebuggingDepth}, File = {DebuggingFilePath}, Rendered page = {DebuggingPage}, Rendered article = {DebuggingArticle}")]
    public sealed class RenderingContext
    {
        /// <summary>
        /// All shared rendering infos.
        /// </summary>
        public RenderingContextShared Shared { get; set; } = new RenderingContextShared();

        /// <summary>
        /// Excluded from Newtonsoft JSON serialization; this parent link is what GetNestingDepth
        /// follows to count levels.
        /// </summary>
        [JsonIgnore]
        public RenderingContext   ParentContext     { get; set; }
        [JsonIgnore]
        public WebPage            Page              { get; set; }
        [JsonIgnore]
        public WebArticle         Article           { get; set; }
        public string             FilePath          { get; set; }
        public bool               MakeAllRenderedUrlsAbsolute    { get; set; }                                      // bei true werden URLs in aktuellen Ausgabeflavor immer zu absoluten URLs kodiert
        public OutputFlavor       CurrentlyRenderedOutputFlavor  { get; set; }

        /// <summary>
        /// Each context owns its own map, because CloneAsChild and SetValues copy entries into a
        /// new dictionary, so adding or removing keys in a child does not change the parent's map.
        /// </summary>
        public Dictionary<int, object>      Values              { get; set; } = new Dictionary<int, object>();
        /// <summary>
        /// Not carried over by CloneAsChild, so every child starts with the fresh instance from
        /// this initializer.
        /// </summary>
        public ScriptEngineInformation      ScriptEngineInfo    { get; set; } = new ScriptEngineInformation();

        /// <summary>
        /// Only used for debugging purposes. Shows the nesting depth.
        /// </summary>
        private int DebuggingDepth
        {
            get
            {
                return this.GetNestingDepth();
            }
        }

        /// <summary>
        /// Only used for debugging purposes. Shows the rendered page.
        /// </summary>
        private string DebuggingPage
        {
            get
            {
                if (Page != null)
                {
                    return $"{Page.ID}";
                }

                return null;
            }
        }

        /// <summary>
        /// Only used for debugging purposes. Shows the rendered article.
        /// </summary>
        private string DebuggingArticle
        {
            get
            {
                if (Article != null)
                {
                    return $"{Article.ID}";
                }

                return null;
            }
        }

        /// <summary>
        /// Only used for debugging purposes. Shows the rendered file.
        /// </summary>
        private string DebuggingFilePath
        {
            get
            {
                if (FilePath != null)
                {
                    // Shortened to 80 characters so the debugger display line stays readable.
                    return NorvoFen.RuntimeBase.Sys.ProducerStringHelper.GetShortenedPath(FilePath, 80, false);
                }

                return null;
            }
        }
    }

    internal static class RenderingContextDumpExtensions
    {
        public static void DumpDebug(this RenderingContext context, string textToProcess)
        {
        }
    }

    internal static class RenderingContextExtensions
    {
        public static RenderingContext SetValues(
            this RenderingContext contextToClone,
            Dictionary<int, object> values)
        {
            // Null input yields an empty map; otherwise the entries are copied into a new
            // dictionary, so later changes to the caller's dictionary do not affect this context.
            contextToClone.Values = values == null ? new Dictionary<int, object>() : new Dictionary<int, object>(values);
            return contextToClone;
        }

        public static RenderingContext SetFilePath(
            this RenderingContext contextToClone,
            string filePath)
        {
            // Mutates the given context itself rather than a copy and returns it for chaining, as
            // SetValues and SetArticle do.
            contextToClone.FilePath = filePath;
            return contextToClone;
        }

        public static RenderingContext SetArticle(
            this RenderingContext contextToClone,
            WebArticle article)
        {
            contextToClone.Article = article;
            return contextToClone;
        }

        /// <summary>
        /// Clones the given context.
        /// </summary>
        public static RenderingContext CloneAsChild(
            this RenderingContext contextToClone)
        {
            // Shared is passed by reference, so caches, statistics and lazily created controllers
            // are common to the whole context tree, while Values gets a new dictionary and
            // ScriptEngineInfo is left to its fresh initializer.
            return new RenderingContext
            {
                Shared = contextToClone.Shared,
                ParentContext = contextToClone,
                Page = contextToClone.Page,
                Article = contextToClone.Article,
                FilePath = contextToClone.FilePath,
                MakeAllRenderedUrlsAbsolute = contextToClone.MakeAllRenderedUrlsAbsolute,
                CurrentlyRenderedOutputFlavor = contextToClone.CurrentlyRenderedOutputFlavor,
                Values = contextToClone.Values == null ? new Dictionary<int, object>() : new Dictionary<int, object>(contextToClone.Values),
            };
        }

        /// <summary>
        /// Counts ancestors, not contexts: a root returns 0, a child of the root returns 1, and a
        /// null context returns 0.
        /// </summary>
        public static int GetNestingDepth(this RenderingContext context)
        {
            int i = 0;
            while (context != null)
            {
                context = context.ParentContext;
                // The count rises only after stepping to a non-null parent, which is why the
                // starting context itself is not counted.
                if (context != null)
                {
                    i += 1;
                }
            }
            return i;
        }

        public static void CheckNestingDepth(this RenderingContext context)
        {
            // The comparison is strictly greater, so a depth equal to MaxDepth still passes and
            // one level more throws with this context's location data.
            if (GetNestingDepth(context) > NorvoFen.RuntimeBusinessLogic.Rendering.Supplemental.RenderingHelper.MaxDepth) {
			    throw new NestingLevelTooDeepException(context);
            }
		}

        public static void Cleanup(this RenderingContext context)
        {
            // A null context or a null Shared makes this a no-op.
            if (context != null)
            {
                var info = context.Shared;
                if (info != null)
                {
                    info.ScriptEngineInfo.Cleanup();
                }
            }
        }
    }
}
