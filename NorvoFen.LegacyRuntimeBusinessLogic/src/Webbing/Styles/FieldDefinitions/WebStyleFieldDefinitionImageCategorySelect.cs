using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.LegacyRuntimeBusinessLogic.Properties;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles.FieldDefinitions.GridProvider;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles.FieldDefinitions
{
    /// <summary>
    /// Field definition that selects an image category. Its display text puts the category name
    /// into the gallery resource format.
    /// </summary>
    public class WebStyleFieldDefinitionImageCategorySelect : WebStyleFieldDefinitionBase
    {
        public WebStyleFieldDefinitionImageCategorySelect(WebStyleBase style)
            : base(StyleFieldType.ImageCategorySelect, style)
        {
        }

        /// <summary>
        ///  指定型が capable of being resized in Y か を決める
        /// </summary>
        /// <returns>指定型が capable of being resized in Y なら true , それ以外なら false </returns>
        public override bool IsCapableOfBeingResizedInY
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        ///  指定型が HTML field type か を決める
        /// </summary>
        /// <returns>指定型が HTML field type なら true , それ以外なら false </returns>
        public override bool IsHtmlFieldType
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        ///  プロパティ グリッド プロバイダ
        /// </summary>
        public override StyleFieldDefinitionPropertyGridProviderBase PropertyGridProvider
        {
            get { return new StyleFieldDefinitionPropertyGridProviderGeneralPurposeBase(this); }
        }

        /// <summary>
        ///  文字列 に書式を適用する
        /// </summary>
        /// <param name="fieldValue">【fieldValue】のThis value is used for processing.</param>
        /// <param name="storeInformation">【storeInformation】のThis value is used for processing.</param>
        /// <returns>値を含むオブジェクト文字列</returns>
        public override string FormatString(object fieldValue, StoreInformation storeInformation)
        {
            // The value can be either a category ID or an ObjectID.
            WebAssetCategory category = WebProject.NonWidgetsWebProject.AssetManager.GetAssetCategoryByIDOrObjectID(ConvertHelper.ToString(fieldValue));
            // An unknown category still yields the format text, with an empty name in it.
            return string.Format(Resources.Str_WebStyleFieldDefinitionCategorySelect_ImageGallery, category == null ? string.Empty : category.UINameIntelligent);
        }
    }
}
