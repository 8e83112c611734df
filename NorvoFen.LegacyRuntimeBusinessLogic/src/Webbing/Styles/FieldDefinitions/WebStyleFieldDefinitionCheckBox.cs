using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.LegacyRuntimeBusinessLogic.Properties;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles.FieldDefinitions.GridProvider;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles.FieldDefinitions
{
    /// <summary>
    /// Field definition for a yes/no value. It is shown as a single "Label: Yes/No" line, so it
    /// neither resizes vertically nor shows a separate label.
    /// </summary>
    public class WebStyleFieldDefinitionCheckBox : WebStyleFieldDefinitionBase
    {
        public WebStyleFieldDefinitionCheckBox(WebStyleBase style)
            : base(StyleFieldType.CheckBox, style)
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
        ///  Want show label
        /// </summary>
        public override bool WantShowLabel
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        ///  文字列 に書式を適用する
        /// </summary>
        /// <param name="fieldValue">【fieldValue】のThis value is used for processing.</param>
        /// <param name="storeInformation">【storeInformation】のThis value is used for processing.</param>
        /// <returns>値を含むオブジェクト文字列</returns>
        public override string FormatString(object fieldValue, StoreInformation storeInformation)
        {
            // Any value that ConvertHelper cannot read as true is shown as the "No" text.
            var v = ConvertHelper.ToBoolean(fieldValue);
            var txt = v ? Resources.Str_Yes : Resources.Str_No;
            // The label is written into the text here, which is why WantShowLabel returns false.
            // For example, with label "Active" and value true the result is "Active: " followed by
            // the localized yes string.
            return string.Format("{0}: {1}", Label, txt);
        }
    }
}
