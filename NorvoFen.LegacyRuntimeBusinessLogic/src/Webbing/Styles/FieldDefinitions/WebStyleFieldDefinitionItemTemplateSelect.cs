using NorvoFen.LegacyRuntimeBusinessLogic.Properties;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles.FieldDefinitions.GridProvider;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles.FieldDefinitions
{
    /// <summary>
    /// Field definition that selects a view template. Its default name is the localized "View"
    /// string.
    /// </summary>
    public class WebStyleFieldDefinitionItemTemplateSelect : WebStyleFieldDefinitionBase
    {
        public WebStyleFieldDefinitionItemTemplateSelect(WebStyleBase style)
            : base(StyleFieldType.ItemTemplateSelect, style)
        {
            Name = Resources.SR_WebStyleFieldDefinitionItemTemplateSelect_WebStyleFieldDefinitionItemTemplateSelect_View;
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
    }
}
