/*
 * Exception for rendering failures that can carry the RenderPage involved, read back through Page;
 * each standard exception constructor has a twin that also takes the page.
 */
using System.Runtime.Serialization;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Core
{
    [System.Serializable]
    public class RenderException : System.Exception
    {
        /// <summary>
        /// Only the page-taking constructors assign this, so the others leave it at its default
        /// value, which is what Page then returns.
        /// </summary>
        private readonly RenderPage _page;

        public RenderException()
        {
        }

        public RenderException(string message) : base(message)
        {
        }

        public RenderException(string message, System.Exception inner) : base(message, inner)
        {
        }

        protected RenderException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        public RenderException(RenderPage page)
        {
            _page = page;
        }

        public RenderException(RenderPage page, string message) : base(message)
        {
            _page = page;
        }

        public RenderException(RenderPage page, string message, System.Exception inner) : base(message, inner)
        {
            _page = page;
        }

        /// <summary>
        /// The page comes from the caller, not from info.
        /// </summary>
        protected RenderException(RenderPage page, SerializationInfo info, StreamingContext context) : base(info, context)
        {
            _page = page;
        }

        /// <summary>
        /// Read-only, so the page cannot change after construction.
        /// </summary>
        public RenderPage Page
        {
            get { return _page; }
        }
    }
}
