/*
 * Defines a resizable multi-line native WYSIWYG HTML editor field with a minimal-editor flag and
 * its own property grid provider, which is excluded from JSON serialization.
 */
using Newtonsoft.Json;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Core;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Impls;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Impls
{
    public class WebStyleFieldDefinitionHtmlWysiwygEditorNative : WebStyleFieldDefinitionBaseMultiLine
    {
        public WebStyleFieldDefinitionHtmlWysiwygEditorNative(IArticleStyleLike style)
            : base(StyleFieldType.HtmlWysiwygEditorNative, style)
        {
        }

        public override bool IsCapableOfBeingResizedInY => true;
        public override bool IsHtmlFieldType => true;

        /// <summary>
        /// The provider is a new object on each read, and JsonIgnore stops Newtonsoft.Json from
        /// writing it out.
        /// </summary>
        [JsonIgnore]
        public override StyleFieldDefinitionPropertyGridProviderBase PropertyGridProvider =>
            new StyleFieldDefinitionPropertyGridProviderHtmlWysiwygEditorNative(this);

        public bool MinimalEditor
        {
            // Uses the same "minimalEditor" key as the non-native WYSIWYG editor; the flag is
            // stored as bool.ToString() text and read back through ConvertHelper.ToBoolean.
            get => ConvertHelper.ToBoolean(DynamicSettings["minimalEditor"]);
            set => DynamicSettings["minimalEditor"] = value.ToString();
        }
    }
}
