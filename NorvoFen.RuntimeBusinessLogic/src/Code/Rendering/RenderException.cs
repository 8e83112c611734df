/*
 * Reports a rendering failure as an exception that can carry the RenderPage involved, next to the
 * usual message and inner exception. The page is set only through constructors and read back
 * through Page.
 */
#region

using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

#endregion

namespace NorvoFen.RuntimeBusinessLogic.Code.Rendering
{
    [Serializable]
    public class RenderException : Exception
    {
        /// <summary>
        /// Readonly, so the page recorded when the exception is built cannot change while it
        /// propagates.
        /// </summary>
        private readonly RenderPage page;

        public RenderException()
        {
        }

        public RenderException(string message)
            : base(message)
        {
        }

        public RenderException(string message, Exception inner)
            : base(message, inner)
        {
        }

        // A constructor is needed for serialization when an 
        // exception propagates from a remoting server to the client.
        protected RenderException(SerializationInfo info,
                                  StreamingContext context) : base(info, context)
        {
        }

        public RenderException(RenderPage page)
        {
            this.page = page;
        }

        public RenderException(RenderPage page, string message)
            : base(message)
        {
            this.page = page;
        }

        public RenderException(RenderPage page, string message, Exception inner)
            : base(message, inner)
        {
            this.page = page;
        }

        /// <summary>
        /// Lets a derived type supply the page while deserializing, since base(info, context)
        /// restores only the Exception state and not this field.
        /// </summary>
        protected RenderException(RenderPage page, SerializationInfo info,
                                  StreamingContext context) : base(info, context)
        {
            this.page = page;
        }

        /// <summary>
        /// Null when the exception was built by a constructor without a page argument, so handlers
        /// should check it before use.
        /// </summary>
        public RenderPage Page
        {
            get { return page; }
        }
    }
}
