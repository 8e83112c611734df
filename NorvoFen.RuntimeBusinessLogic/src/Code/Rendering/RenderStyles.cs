/*
 * Formats an item's field values for output according to the field definitions of the item's
 * style. Multi-line text fields get HTML line breaks, date fields become short date strings, and
 * URL fields pass through GetWellFormedUrl. Both overloads write the formatted values back into
 * the dictionary obtained from the item's Values and return that dictionary. Field types not
 * handled in the switch are left as they are, and null or empty values become empty strings.
 */
using System;
using NorvoFen.RuntimeBase.Code.Collections;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Styles;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Styles.FieldDefinitions;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.PageItems;
using NorvoFen.RuntimeBase.Code.Model;
using NorvoFen.RuntimeBase.Code.Sys;
using Ralvenor.EnterpriseLibrary.Common;

namespace NorvoFen.RuntimeBusinessLogic.Code.Rendering
{
    public class RenderStyles
    {
        #region public methods
        /// <summary>
        /// When the article has no style, an empty one, or no field definitions, the values are
        /// returned without any formatting.
        /// </summary>
        public StringObjectDictionary ApplyStyleFormat(WebArticle item) {
            WebArticleStyle elementStyle = item.GetStyle();
            StringObjectDictionary values = item.Values;

            if (!DBObjectBase.IsNullOrEmpty(elementStyle))
                if (elementStyle.FieldDefinitions != null)
                    foreach (WebStyleFieldDefinitionBase definition in elementStyle.FieldDefinitions)
                        switch (definition.FieldType) {
                            case StyleFieldType.TextBoxMultiLineBR:
                                values[definition.Name] = FormatMultilineBR(values[definition.Name]);
                                break;
                            case StyleFieldType.DateTime:
                                values[definition.Name] = FormatDateTime(values[definition.Name]);
                                break;
                            case StyleFieldType.UrlSelect:
                                values[definition.Name] = FormatUrl(values[definition.Name]);
                                break;
                        }//switch
            return values;
        }//ApplyStyleFormat
        /// <summary>
        /// Same per-field formatting as the article overload, driven by the database item's
        /// ElementStyle.
        /// </summary>
        public StringObjectDictionary ApplyStyleFormat(WebDatabaseItem item) {
            WebStyleBase elementStyle = item.ElementStyle;
            StringObjectDictionary values = item.Values;

            foreach (WebStyleFieldDefinitionBase definition in elementStyle.FieldDefinitions) {
                switch (definition.FieldType) {
                    case StyleFieldType.TextBoxMultiLineBR:
                        values[definition.Name] = FormatMultilineBR(values[definition.Name]);
                        break;
                    case StyleFieldType.DateTime:
                        values[definition.Name] = FormatDateTime(values[definition.Name]);
                        break;
                    case StyleFieldType.UrlSelect:
                        values[definition.Name] = FormatUrl(values[definition.Name]);
                        break;
                } //switch
            } //for

            return values;
        } //ApplyStyleFormat


        /// <summary>
        /// Text with no &lt; and no &gt; is treated as plain, and each CRLF, CR or LF becomes
        /// &lt;br /&gt;. CRLF is replaced first so it yields one break, not two; a\r\nb gives
        /// a&lt;br /&gt;b. Text containing either angle bracket is taken as HTML and left
        /// unchanged.
        /// </summary>
        private static object FormatMultilineBR(object value) {
            if (value == null || value.ToString().Length <= 0)
                return string.Empty;
            string retVal = ConvertHelper.ToString(value);
            bool isHtmlEdit = retVal.IndexOf("<") < 0 && retVal.IndexOf(">") < 0;
            if (isHtmlEdit) {
                retVal = retVal.Replace("\r\n", "<br />");
                retVal = retVal.Replace("\r", "<br />");
                retVal = retVal.Replace("\n", "<br />");
            }//if
            return retVal;
        }//FormatMultilineBR
        private static object FormatDateTime(object value) {
            if (value == null || value.ToString().Length <= 0)
                return string.Empty;
            // Converted through ConvertHelper and rendered in the current culture's short date
            // pattern, so any time part is dropped.
            DateTime retVal = ConvertHelper.ToDateTime(value);
            return retVal.ToShortDateString();
        }//FormatDateTime
        private static object FormatUrl(object value) {
            if (value == null || value.ToString().Length <= 0)
                return string.Empty;
            
            string retVal = ConvertHelper.ToString(value);
            retVal = ProducerStringHelper.GetWellFormedUrl(retVal);

            return retVal;
        }//FormatUrl

        #endregion
    }//RenderStyles
}//ns
