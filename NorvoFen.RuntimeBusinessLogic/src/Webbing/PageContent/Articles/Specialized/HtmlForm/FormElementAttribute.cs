/*
 * Attaches a text label to enum fields and reads it back by reflection. The label is private, so
 * Get is the only way to read it, and Get returns null when the field has no such attribute.
 */
using System;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Specialized.HtmlForm
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class FormElementAttribute : Attribute
    {
        #region Constructor

        public FormElementAttribute(string description)
        {
            Description = description;
        }

        #endregion

        #region Properties

        private string Description { get; }

        #endregion

        #region Public methods

        public static string Get(Enum value)
        {
            FormElementAttribute[] atts = (FormElementAttribute[])value.GetType().GetField(value.ToString()).GetCustomAttributes(typeof(FormElementAttribute), false);
            if (atts.Length == 0)
            {
                return null;
            }
            return atts[0].Description;
        }

        #endregion
    }
}
