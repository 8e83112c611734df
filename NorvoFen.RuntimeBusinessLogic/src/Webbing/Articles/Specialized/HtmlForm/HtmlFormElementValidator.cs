/*
 * Decides from its Type whether a form element is usable. Text, memo, hidden and file-upload
 * fields need a non-blank Name. Combo, radio and check fields need a non-blank Value. Description
 * and separator fields always pass.
 */
using System;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Specialized.HtmlForm
{
    public static class HtmlFormElementValidator
    {
        /// <summary>
        /// Method to determine if the form element has valid parameters.
        /// </summary>
        /// <param name="element">Element.</param>
        /// <returns>Is target element valid.</returns>
        public static bool IsValid(HtmlFormElementModel element)
        {
            switch (element.Type)
            {
                case HtmlFormElementType.TextField:
                case HtmlFormElementType.MemoField:
                case HtmlFormElementType.HiddenField:
                case HtmlFormElementType.FileUploadField:
                    if (string.IsNullOrWhiteSpace(element.Name))
                        return false;

                    return true;

                case HtmlFormElementType.ComboField:
                case HtmlFormElementType.RadioField:
                case HtmlFormElementType.CheckField:
                    return !string.IsNullOrWhiteSpace(element.Value);

                case HtmlFormElementType.DescriptionField:
                case HtmlFormElementType.SeparatorField:
                    return true;

                // Any other Type value, such as one added to the enum without a case here, throws
                // ArgumentOutOfRangeException instead of returning.
                default:
                    throw new ArgumentOutOfRangeException("Type", element.Type, string.Empty);
            }
        }
    }
}
