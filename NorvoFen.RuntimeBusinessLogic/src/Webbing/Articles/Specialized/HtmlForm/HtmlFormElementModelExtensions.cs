/*
 * Copies an HtmlFormElementModel member by member into a new instance. All properties are strings,
 * ints, bools or the element type enum, so changing the copy leaves the source untouched. A
 * property added to the model needs its own line here, or clones lose it.
 */
using System;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Specialized.HtmlForm
{
    public static class HtmlFormElementModelExtensions
    {
        /// <summary>
        /// Clones the specified model.
        /// </summary>
        /// <param name="model">Model</param>
        /// <returns>New model</returns>
        public static HtmlFormElementModel Clone(this HtmlFormElementModel model)
        {
            return new HtmlFormElementModel
            {
                Attributes = model.Attributes,
                DefaultValue = model.DefaultValue,
                Type = model.Type,
                Width = model.Width,
                Height = model.Height,
                IsMultiLine = model.IsMultiLine,
                IsRequired = model.IsRequired,
                InputType = model.InputType,
                Name = model.Name,
                Value = model.Value
            };
        }
    }
}
