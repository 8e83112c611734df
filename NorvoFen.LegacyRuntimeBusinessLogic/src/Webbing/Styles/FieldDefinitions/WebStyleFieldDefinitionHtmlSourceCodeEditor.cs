using System;
using System.Xml;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles.FieldDefinitions.GridProvider;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles.FieldDefinitions
{
    /// <summary>
    /// Field definition for editing source code, resizable in height. The language defaults to HTML
    /// when none is set.
    /// </summary>
    public class WebStyleFieldDefinitionHtmlSourceCodeEditor : WebStyleFieldDefinitionMultiLineBase
    {
        private string _language;

        /// <summary>
        ///  Web style field definition HTML source code editor class constructor
        /// </summary>
        public WebStyleFieldDefinitionHtmlSourceCodeEditor(WebStyleBase style)
            : base(StyleFieldType.HtmlSourceCodeEditor, style)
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
                return true;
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
                // A null or empty language counts as HTML, the same way the Language getter falls
                // back.
                return string.IsNullOrEmpty(_language) || string.Equals(_language, "html", StringComparison.InvariantCultureIgnoreCase);
            }
        }

        /// <summary>
        ///  言語
        /// </summary>
        public string Language
        {
            get
            {
                if (!string.IsNullOrEmpty(_language))
                {
                    return _language;
                }
                return "html";
            }
            set { _language = value; }
        }

        /// <summary>
        ///  プロパティ グリッド プロバイダ
        /// </summary>
        public override StyleFieldDefinitionPropertyGridProviderBase PropertyGridProvider
        {
            get { return new StyleFieldDefinitionHtmlSourceCodeEditorPropertyGridProvider(this); }
        }

        /// <summary>
        ///  文字列 に書式を適用する
        /// </summary>
        /// <param name="fieldValue">【fieldValue】のThis value is used for processing.</param>
        /// <param name="storeInformation">【storeInformation】のThis value is used for processing.</param>
        /// <returns>値を含むオブジェクト文字列</returns>
        public override string FormatString(object fieldValue, StoreInformation storeInformation)
        {
            return ConvertHelper.ToString(fieldValue);
        }

        /// <summary>
        ///  値を読込む
        /// </summary>
        /// <param name="root">【root】のThis value is used for processing.</param>
        public override void LoadValues(XmlNode root)
        {
            base.LoadValues(root);
            if (root.Attributes != null)
            {
                // A missing attribute loads as "html", so after loading _language is never empty
                // from this path.
                XmlHelper.ReadAttribute(out _language, root.Attributes["language"], "html");
            }
        }

        /// <summary>
        ///  値を保存する
        /// </summary>
        /// <param name="root">【root】のThis value is used for processing.</param>
        public override void StoreValues(XmlElement root)
        {
            base.StoreValues(root);
            // This writes the raw field, not the Language property. A definition that was never
            // loaded can therefore store a null value.
            root.SetAttribute("language", _language);
        }
    }
}
