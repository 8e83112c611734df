using System;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles.FieldDefinitions.GridProvider;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles.FieldDefinitions
{
    /// <summary>
    /// Field definition for a date value. Only the date part is displayed.
    /// </summary>
    public class WebStyleFieldDefinitionDateTime : WebStyleFieldDefinitionBase
    {
        public WebStyleFieldDefinitionDateTime(WebStyleBase style)
            : base(StyleFieldType.DateTime, style)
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
            // A null value returns null rather than the base formatting, so empty dates stay
            // empty.
            if (fieldValue == null)
            {
                return null;
            }
            var d = fieldValue as DateTime?;
            if (d != null)
            {
                // The time of day is dropped. "d" is the short date pattern of the current
                // culture, so the text depends on the UI locale.
                var dt = ((DateTime) d).Date;
                return dt.ToString("d");
            }
            // Values that are not a DateTime, such as strings, fall back to the base formatting.
            return base.FormatString(fieldValue, storeInformation);
        }
    }
}
