/*
 * Defines a resizable multi-line source-code editor field whose language setting decides whether
 * the content counts as HTML. An empty Language setting reads back as "html", so a new field is
 * treated as HTML until another language is stored.
 */
using Newtonsoft.Json;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Core;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Impls;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Impls
{
    public class WebStyleFieldDefinitionHtmlSourceCodeEditor : WebStyleFieldDefinitionBaseMultiLine
    {
        public WebStyleFieldDefinitionHtmlSourceCodeEditor(IArticleStyleLike style)
            : base(StyleFieldType.HtmlSourceCodeEditor, style)
        {
        }

        public override bool IsCapableOfBeingResizedInY => true;

        /// <summary>
        /// An unset Language already reads as "html" through the getter, so a new field gives true.
        /// A stored "css" fails both checks and gives false.
        /// </summary>
        public override bool IsHtmlFieldType => string.IsNullOrEmpty(Language) || Language.EqualsNoCase("html");

        /// <summary>
        /// "html" if not set.
        /// </summary>
        public string Language
        {
            get => DynamicSettings["Language"].DefaultIfEmpty("html");
            set => DynamicSettings["Language"] = value;
        }

        /// <summary>
        /// JsonIgnore keeps Newtonsoft.Json from serializing the provider, which is rebuilt from
        /// this definition on each read.
        /// </summary>
        [JsonIgnore]
        public override StyleFieldDefinitionPropertyGridProviderBase PropertyGridProvider =>
            new StyleFieldDefinitionPropertyGridProviderHtmlSourceCodeEditor(this);

        public override string FormatString(object fieldValue, WebProject webProject)
        {
            return ConvertHelper.ToString(fieldValue) ?? string.Empty;
        }
    }
}
