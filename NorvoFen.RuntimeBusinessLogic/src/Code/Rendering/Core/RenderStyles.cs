/*
 * Rewrites an item's field values for display according to the field definitions of its style.
 * Multi-line text fields get HTML line breaks, date fields become short date strings, and URL
 * fields go through the URL helper. Both overloads walk the style's field definitions, write each
 * result back into the dictionary read from item.Values under the same field name, and return that
 * dictionary.
 */
using Zeta.EnterpriseLibrary.Common;
using NorvoFen.RuntimeBase.Code.Collections;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.PageItems;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Styles;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Styles.FieldDefinitions;
using NorvoFen.RuntimeBase.Code.Sys;
using NorvoFen.RuntimeBase.Code.Model;

namespace NorvoFen.RuntimeBusinessLogic.Code.Rendering.Core
{
	public class RenderStyles
	{
		public StringObjectDictionary ApplyStyleFormat(WebArticle item)
		{
			WebArticleStyle style = item.GetStyle();
			StringObjectDictionary values = item.Values;

			// For articles, a missing or empty style, or one without field definitions, leaves
			// every value as it was.
			if (!DBObjectBase.IsNullOrEmpty(style) && style.FieldDefinitions != null)
			{
				foreach (WebStyleFieldDefinitionBase fd in style.FieldDefinitions)
				{
					// Field types other than these three keep their stored value.
					switch (fd.FieldType)
					{
						case StyleFieldType.TextBoxMultiLineBR:
							values[fd.Name] = formatMultilineBreak(values[fd.Name]);
							break;
						// The value becomes a string, so later readers of this field get text
						// rather than a date.
						case StyleFieldType.DateTime:
							values[fd.Name] = formatDateTime(values[fd.Name]);
							break;
						case StyleFieldType.UrlSelect:
							values[fd.Name] = formatUrl(values[fd.Name]); 
							break;
					}
				}
			}

			return values;
		}

		public StringObjectDictionary ApplyStyleFormat(WebDatabaseItem item)
		{
			WebStyleBase style = item.ElementStyle;
			StringObjectDictionary values = item.Values;

			foreach (WebStyleFieldDefinitionBase fd in style.FieldDefinitions)
			{
				switch (fd.FieldType)
				{
					case StyleFieldType.TextBoxMultiLineBR:
						values[fd.Name] = formatMultilineBreak(values[fd.Name]);
						break;
					case StyleFieldType.DateTime:
						values[fd.Name] = formatDateTime(values[fd.Name]);
						break;
					case StyleFieldType.UrlSelect:
						values[fd.Name] = formatUrl(values[fd.Name]);
						break;
				}
			}

			return values;
		}

		private static object formatMultilineBreak(object value)
		{
			// A null or empty value becomes an empty string rather than staying null.
			if (value == null || value.ToString().Length <= 0) return string.Empty;
			string text = ConvertHelper.ToString(value);
			// Line breaks are converted only when the text contains neither '<' nor '>'. Text with
			// either character is left untouched, on the assumption that it is already markup.
			bool replace = text.IndexOf("<") < 0 && text.IndexOf(">") < 0;
			if (replace)
			{
				// "\r\n" is replaced before the single characters so that a Windows line end gives
				// one break, not two. For example, "a\r\nb" becomes "a<br />b".
				text = text.Replace("\r\n", "<br />");
				text = text.Replace("\r", "<br />");
				text = text.Replace("\n", "<br />");
			}
			return text;
		}

		private static object formatDateTime(object value)
		{
			if (value == null || value.ToString().Length <= 0) return string.Empty;
			// The short date form follows the current culture's date pattern.
			return ConvertHelper.ToDateTime(value).ToShortDateString();
		}

        private static object formatUrl(object value)
        {
            if (value == null || value.ToString().Length <= 0) return string.Empty;
            string url = ConvertHelper.ToString(value);
            return ProducerStringHelper.GetWellFormedUrl(url);
        }
	}
}
