/*
 * Checks whether a form element has the one field its type requires.
 */
using System;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Specialized.HtmlForm
{
	public static class HtmlFormElementValidator
	{
		public static bool IsValid(HtmlFormElementModel element)
		{
			// A null element counts as valid.
			if (element == null)
			{
				return true;
			}
			// Hidden, text, memo and file upload fields need a non-blank Name. Combo, radio and
			// check fields need a non-blank Value. Whitespace alone counts as blank.
			switch (element.Type)
			{
				case HtmlFormElementType.HiddenField:
					return (string.IsNullOrWhiteSpace(element.Name) == false);

				case HtmlFormElementType.TextField:
					return (string.IsNullOrWhiteSpace(element.Name) == false);

				case HtmlFormElementType.MemoField:
					return (string.IsNullOrWhiteSpace(element.Name) == false);

				case HtmlFormElementType.ComboField:
					return (string.IsNullOrWhiteSpace(element.Value) == false);

				case HtmlFormElementType.RadioField:
					return (string.IsNullOrWhiteSpace(element.Value) == false);

				case HtmlFormElementType.CheckField:
					return (string.IsNullOrWhiteSpace(element.Value) == false);

				// Description and separator fields are always valid.
				case HtmlFormElementType.DescriptionField:
					return true;

				case HtmlFormElementType.SeparatorField:
					return true;

				case HtmlFormElementType.FileUploadField:
					return (string.IsNullOrWhiteSpace(element.Name) == false);

				// Any other type value throws.
				default:
					throw new ArgumentOutOfRangeException("Type", element.Type, string.Empty);
			}
		}
	}
}
