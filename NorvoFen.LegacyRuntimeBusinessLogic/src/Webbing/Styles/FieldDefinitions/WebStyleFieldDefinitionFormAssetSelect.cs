using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Misc;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles.FieldDefinitions.GridProvider;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles.FieldDefinitions
{
    /// <summary>
    /// Field definition for selecting a form asset. Its default is filled in automatically when
    /// exactly one form exists.
    /// </summary>
    public class WebStyleFieldDefinitionFormAssetSelect : WebStyleFieldDefinitionBase
    {
        public WebStyleFieldDefinitionFormAssetSelect(WebStyleBase style)
            : base(StyleFieldType.FormAssetSelect, style)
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
        ///  【DefaultValue】を取得 / 設定する
        /// </summary>
        public override string DefaultValue
        {
            get
            {
                // A stored default always wins. The asset lookup runs only when it is null or
                // empty.
                var v = base.DefaultValue;
                if (string.IsNullOrEmpty(v))
                {
                    var formAssets = WebProject.NonWidgetsWebProject.AssetManager.GetAllFormAssets();
                    // With zero forms or several forms the choice is ambiguous, so the empty
                    // default is returned unchanged.
                    if (formAssets.Count == 1)
                    {
                        return formAssets[0].ObjectID;
                    }
                    return v;
                }
                else
                {
                    return v;
                }
            }
            set { base.DefaultValue = value; }
        }

        /// <summary>
        ///  文字列 に書式を適用する
        /// </summary>
        /// <param name="fieldValue">【fieldValue】のThis value is used for processing.</param>
        /// <param name="storeInformation">【storeInformation】のThis value is used for processing.</param>
        /// <returns>値を含むオブジェクト文字列</returns>
        public override string FormatString(object fieldValue, StoreInformation storeInformation)
        {
            // The stored value is an object ID. It is shown as that object's readable name.
            return WebHelper.GetUserReadableObjectName(ConvertHelper.ToString(fieldValue), WebProject.NonWidgetsWebProject);
        }
    }
}
