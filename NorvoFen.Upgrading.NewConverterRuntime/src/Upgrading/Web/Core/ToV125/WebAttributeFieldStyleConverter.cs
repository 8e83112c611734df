/*
 * Rewrites the field style JSON kept in the DynamicSettings column of every row of the Attribute
 * table, renaming old field type names to new identifiers. Convert reads the whole table and
 * unpacks each row's settings with WebEntityBase.LoadDynamicSettings. It runs the StyleJson entry
 * through processRawJson. Only when the text differs does it pack the settings again and update
 * that row by its ID. Rows without settings or without a StyleJson entry are left alone.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Base;
using Ralvenor.VoyagerLibrary.Data.Caching;
using ZetaLongPaths;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;

namespace NorvoFen.Upgrading.NewConverterRuntime.Upgrading.Web.Core.ToV125 {
    internal class WebAttributeFieldStyleConverter {

        private readonly WebProject _webProject;

        public WebAttributeFieldStyleConverter(WebProject webProject) {
            _webProject = webProject;
        }

        public void Convert() {
            // The read uses an empty parameter collection and the same cache information as the
            // update below.
            DataTable tb = _webProject.DataQuerier.ExecuteTable("SELECT * FROM [Attribute] ", _webProject.DataQuerier.CreateParameterCollection(), new DataCacheInformation("Attribute"));
            if (tb != null) {
                foreach (DataRow row in tb.Rows) {
                    string dyn = ConvertHelper.ToString(row["DynamicSettings"]);
                    if (!string.IsNullOrEmpty(dyn)) {
                        var dic = WebEntityBase.LoadDynamicSettings(dyn, null);
                        // A missing StyleJson entry yields null, so the row is skipped instead of
                        // failing on the lookup.
                        var style = dic.ContainsKey("StyleJson") ? dic["StyleJson"] : null;
                        if (!string.IsNullOrEmpty(style)) {
                            var newRawStyle = processRawJson(style);
                            // Only rows whose style text really changed are written back.
                            if (newRawStyle != style) {
                                dic["StyleJson"] = newRawStyle;
                                // The whole settings dictionary is serialized again, so its other
                                // entries are written back unchanged along with the new StyleJson.
                                dyn = WebEntityBase.StoreDynamicSettings(dic);
                                _webProject.DataQuerier.ExecuteNonQuery(
                                    "UPDATE [Attribute] SET [DynamicSettings]=@Dyn WHERE [ID]=@ID",
                                    _webProject.DataQuerier.CreateParameterCollection(
                                        _webProject.DataQuerier.CreateParameter("@Dyn", dyn),
                                        _webProject.DataQuerier.CreateParameter("@ID", row["ID"])),
                                    new DataCacheInformation("Attribute"));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Keys are old names and values are new ones. Each name is matched as a complete JSON
        /// string including its quotes, so "fieldType" becomes "type" but a longer string that
        /// merely contains fieldType is not touched. Several old spellings share one target; for
        /// example TextBoxMultiLine, TextBoxMultiLineBR and text-multiline-br all become
        /// text-multiline.
        /// </summary>
        private static readonly Dictionary<string, string> Replacements = new Dictionary<string, string>
            {
                { "fieldType", "type" },
                { "TextBoxSingleLine", "text-singleline" },
                { "TextBoxMultiLine", "text-multiline" },
                { "TextBoxMultiLineBR", "text-multiline" },
                { "text-multiline-br", "text-multiline" },
                { "text-multiline-relative", "html-wysiwyg-editor" },
                { "SimpleHtmlWysiwygEditor", "html-wysiwyg-editor" },
                { "text-multiline-relative-advanced", "html-wysiwyg-editor" },
                { "AdvancedHtmlWysiwygEditor", "html-wysiwyg-editor" },
                { "DateTime", "datetime" },
                { "DropDownList", "list" },
                { "ImageSelect", "image-selection" },
                { "image-select", "image-selection" },
                { "url-select", "url-selection" },
                { "UrlSelect", "url-selection" },
                { "Annotation", "infotext" },
                { "Line", "line" },
                { "custom", "article-overview" },
                { "WebArticleOverview", "article-overview" },
                { "SingleLineUpDown", "text-singleline-updown" },
                { "ImageCategorySelect", "image-category-selection" },
                { "image-category-select", "image-category-selection" },
                { "CheckBox", "checkbox" },
                { "LinkLabel", "link-label" },
                { "WebBrowser", "web-browser" },
                { "HtmlSourceCodeEditor", "html-source-editor" },
                { "ColorSelect", "color-selection" },
                { "FileSelect", "file-selection" },
                { "file-select", "file-selection" },
                { "HtmlAnnotation", "infotext" },
                { "html-infotext", "infotext" },
                { "ItemTemplateSelect", "itemtemplate-selection" },
                { "PageItemSelect", "page-item-selection" },
                { "SoapCall", "soap-call" },
                { "StyleGroup", "group" },
                { "style-group", "group" }
            };

        /// <summary>
        /// Each entry is applied in turn to the result of the previous one, ignoring case, to every
        /// quoted string wherever it occurs, whether property name or value. For example
        /// "ImageSelect" becomes "image-selection" in either position.
        /// </summary>
        private static string processRawJson(string rawStyle) {
            foreach (var replacement in Replacements) {
                rawStyle = rawStyle.ReplaceNoCase(string.Format("\"{0}\"", replacement.Key), string.Format("\"{0}\"", replacement.Value));
            }
            return rawStyle;
        }
    }

}
