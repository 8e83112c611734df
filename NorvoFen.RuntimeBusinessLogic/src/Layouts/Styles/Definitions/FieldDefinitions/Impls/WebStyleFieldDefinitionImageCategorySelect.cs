/*
 * Defines a single-line field that selects an asset category, using the category-select property
 * grid. Its formatted value is a resource text filled with the category's display name, which is
 * looked up through the project's asset manager.
 */
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Core;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Impls;
using NorvoFen.RuntimeBusinessLogic.Properties;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Impls
{
    public class WebStyleFieldDefinitionImageCategorySelect : WebStyleFieldDefinitionBaseSingleLine
    {
        public WebStyleFieldDefinitionImageCategorySelect(IArticleStyleLike style)
            : base(StyleFieldType.ImageCategorySelect, style)
        {
        }

        public override bool IsCapableOfBeingResizedInY => false;

        public override bool IsHtmlFieldType => false;

        public override StyleFieldDefinitionPropertyGridProviderBase PropertyGridProvider => new StyleFieldDefinitionPropertyGridProviderCategorySelect(this);

        public override string FormatString(object fieldValue, WebProject webProject)
        {
            // The stored value is converted to a string and matched by ID or object ID. A null
            // webProject short-circuits to a null category.
            var assetCategory = webProject?.AssetManager.GetAssetCategoryByIDOrObjectID(ConvertHelper.ToString(fieldValue));

            // An unknown category or a null project still yields the resource text, with an empty
            // string as its format argument.
            return string.Format(Resources.Str_WebStyleFieldDefinitionCategorySelect_ImageGallery, assetCategory == null ? string.Empty : assetCategory.UINameIntelligent);
        }
    }
}
