/*
 * Holds the settings of one form element, as stored in the form article under its index.
 */
using System;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Specialized.HtmlForm
{
    public sealed class HtmlFormElementModel
    {
        public HtmlFormElementModel()
        {
        }


        /// <summary>
        /// A new element's ID defaults to the current time in ticks, and reading from an article
        /// replaces it with the stored value.
        /// </summary>
        public long ID { get; set; } = DateTime.Now.Ticks;

        public string Attributes { get; set; }

        public string DefaultValue { get; set; }

        public HtmlFormElementType Type { get; set; }

        public int Width { get; set; }

        public int Height { get; set; }

        public bool IsMultiLine { get; set; }

        public bool IsRequired { get; set; }

        public string InputType { get; set; }

        public string Name { get; set; }

        public string Value { get; set; }

        public string Data { get; set; }
    }
}
