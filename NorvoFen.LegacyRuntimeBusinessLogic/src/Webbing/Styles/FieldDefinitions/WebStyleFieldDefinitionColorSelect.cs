using System.Drawing;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles.FieldDefinitions.GridProvider;
using NorvoFen.LegacyRuntimeBusinessLogic.Imaging;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles.FieldDefinitions
{
    /// <summary>
    /// Field definition for a colour. The value may arrive either as a Color or as an HTML colour
    /// string.
    /// </summary>
    public class WebStyleFieldDefinitionColorSelect : WebStyleFieldDefinitionBase
    {
        public WebStyleFieldDefinitionColorSelect(WebStyleBase style)
            : base(StyleFieldType.ColorSelect, style)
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
            // A boxed Color is unboxed directly and written in HTML form with no name added.
            var color = fieldValue as Color?;
            if (color != null)
            {
                return ImageEditingColorHelper.ConvertColorToHtmlColor((Color) color);
            }
            var hexCode = fieldValue as string;
            if (hexCode != null)
            {
                // An empty string is passed through unchanged instead of being parsed as a colour.
                if (string.IsNullOrEmpty(hexCode))
                {
                    return ConvertHelper.ToString(fieldValue);
                }
                var c = ImageEditingColorHelper.ConvertHtmlColorToColor(hexCode);
                if (c != null)
                {
                    var ll = (Color) c;
                    // Named colours also get their name after the HTML code, for example "<html
                    // code>, Red". Unnamed colours give only the code.
                    if (ll.IsNamedColor)
                    {
                        return string.Format("{0}, {1}", ImageEditingColorHelper.ConvertColorToHtmlColor((Color) c), ((Color) c).Name);
                    }
                    return ImageEditingColorHelper.ConvertColorToHtmlColor((Color) c);
                }
                // A string that cannot be parsed as a colour is shown exactly as it was stored.
                return ConvertHelper.ToString(fieldValue);
            }
            return ConvertHelper.ToString(fieldValue);
        }
    }
}
