using System.Globalization;
using System.Xml;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Misc;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles.FieldDefinitions.GridProvider;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles.FieldDefinitions
{
    /// <summary>
    /// Field definition for picking a project file. It keeps an allowed-types filter and a flag for
    /// a "none" button.
    /// </summary>
    public class WebStyleFieldDefinitionFileSelect : WebStyleFieldDefinitionBase
    {
        private string _allowedFileTypes;
        private bool _enableNoneButton;

        public WebStyleFieldDefinitionFileSelect(WebStyleBase style)
            : base(StyleFieldType.FileSelect, style)
        {
            // The "none" button is on by default. LoadValues uses this value as the fallback when
            // the attribute is missing.
            _enableNoneButton = true;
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
        ///  許可するファイルの種類
        /// </summary>
        public string AllowedFileTypes
        {
            // The getter normalizes again because LoadValues writes the raw attribute straight
            // into the field and bypasses the setter.
            get { return FileTypesNormalizationHelper.Normalize(_allowedFileTypes); }
            set { _allowedFileTypes = FileTypesNormalizationHelper.Normalize(value); }
        }

        /// <summary>
        ///  無しボタンを表示する
        /// </summary>
        public bool EnableNoneButton
        {
            get { return _enableNoneButton; }
            set { _enableNoneButton = value; }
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
            get { return new StyleFieldDefinitionFileSelectPropertyGridProvider(this); }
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
                // The value read here is not normalized. Only the getter normalizes it.
                XmlHelper.ReadAttribute(out _allowedFileTypes, root.Attributes["allowedFileTypes"]);
                // The current field value is passed as the default, so a missing attribute keeps
                // true.
                XmlHelper.ReadAttribute(out _enableNoneButton, root.Attributes["enableNoneButton"], _enableNoneButton);
            }
        }

        /// <summary>
        ///  値を保存する
        /// </summary>
        /// <param name="root">【root】のThis value is used for processing.</param>
        public override void StoreValues(XmlElement root)
        {
            base.StoreValues(root);
            root.SetAttribute("allowedFileTypes", _allowedFileTypes);
            // Invariant culture keeps "True"/"False" stable across locales, so the file reads back
            // the same everywhere.
            root.SetAttribute("enableNoneButton", _enableNoneButton.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        ///  文字列 に書式を適用する
        /// </summary>
        /// <param name="fieldValue">【fieldValue】のThis value is used for processing.</param>
        /// <param name="storeInformation">【storeInformation】のThis value is used for processing.</param>
        /// <returns>値を含むオブジェクト文字列</returns>
        public override string FormatString(object fieldValue, StoreInformation storeInformation)
        {
            // The stored value is an object reference. It is resolved to a readable name from the
            // non-widgets project.
            return WebHelper.GetUserReadableObjectName(ConvertHelper.ToString(fieldValue), WebProject.NonWidgetsWebProject);
        }
    }
}
