/*
 * Signals that a named layout could not be found, carrying the layout name and an optional web
 * project object. Whenever a layout name is set, the message is built from a resource format
 * string, so a message passed to a constructor only shows when the name is null or empty.
 */
using System;
using System.Runtime.Serialization;
using NorvoFen.LegacyRuntimeBusinessLogic.Properties;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts
{
    [Serializable]
    public class LayoutNotFoundException : Exception
    {
        /// <summary>
        /// Keeps the original as the inner exception and copies its already formatted message,
        /// layout name and web project.
        /// </summary>
        public LayoutNotFoundException(LayoutNotFoundException cloneFrom)
            : base(cloneFrom.Message, cloneFrom)
        {
            this._layoutName = cloneFrom.LayoutName;
            this.WebProject = cloneFrom.WebProject;
        }

        public LayoutNotFoundException(string layoutName)
        {
            this._layoutName = layoutName;
        }

        public LayoutNotFoundException(string layoutName, string message)
            : base(message)
        {
            this._layoutName = layoutName;
        }

        public LayoutNotFoundException(string layoutName, string message, Exception inner)
            : base(message, inner)
        {
            this._layoutName = layoutName;
        }

        protected LayoutNotFoundException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        private readonly string _layoutName;

        public string LayoutName
        {
            get
            {
                return this._layoutName;
            }
        }
        /// <summary>
        /// Only code in the same assembly can set this, and of the constructors only the copying
        /// one fills it.
        /// </summary>
        public object WebProject { get; internal set; }

        public override string Message
        {
            get
            {
                if (string.IsNullOrEmpty(this._layoutName))
                    return base.Message;
                // The layout name is inserted into the resource format, and any message given to a
                // constructor is ignored.
                return string.Format(Resources.LayoutNotFoundException_LayoutNotFound, this.LayoutName);
            }
        }
    }
}
