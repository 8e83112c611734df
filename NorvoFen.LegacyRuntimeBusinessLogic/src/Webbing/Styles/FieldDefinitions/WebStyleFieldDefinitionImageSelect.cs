using System;
using System.Globalization;
using System.Xml;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Misc;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles.FieldDefinitions.GridProvider;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles.FieldDefinitions
{
    /// <summary>
    /// Field definition for choosing an image. It can hold a name filter, a category filter and a
    /// starting height.
    /// </summary>
    public class WebStyleFieldDefinitionImageSelect : WebStyleFieldDefinitionMultiLineBase
    {
        private string _filterCategory;
        private string _filterName;
        /// <summary>
        /// Starts at 1, which matches the minimum enforced after loading.
        /// </summary>
        private double _height = 1;

        /// <summary>
        ///  Web style field definition image select class constructor
        /// </summary>
        public WebStyleFieldDefinitionImageSelect(WebStyleBase style)
            : base(StyleFieldType.ImageSelect, style)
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
        ///  フィルタ 名前
        /// </summary>
        public string FilterName
        {
            // These filters are read-only here and are set only from XML in LoadValues.
            get { return _filterName; }
        }

        /// <summary>
        ///  フィルタ カテゴリ
        /// </summary>
        public string FilterCategory
        {
            get { return _filterCategory; }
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
            get { return new StyleFieldDefinitionImageSelectPropertyGridProvider(this); }
        }

        /// <summary>
        ///  初期 高さ
        /// </summary>
        public override double InitialHeight
        {
            get { return _height; }
            set { _height = value; }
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
                XmlHelper.ReadAttribute(out _filterName, root.Attributes["filtername"]);
                XmlHelper.ReadAttribute(out _filterCategory, root.Attributes["filtercategory"]);
                // Read with invariant culture to match StoreValues, so "1.5" round-trips on every
                // locale.
                XmlHelper.ReadAttribute(CultureInfo.InvariantCulture, out _height, root.Attributes["height"]);
            }
            // A stored height below 1, such as 0 or a negative value, is raised to 1.
            InitialHeight = Math.Max(1, InitialHeight);
        }

        /// <summary>
        ///  値を保存する
        /// </summary>
        /// <param name="root">【root】のThis value is used for processing.</param>
        public override void StoreValues(XmlElement root)
        {
            base.StoreValues(root);
            // Null filters are passed straight to SetAttribute. Reading them back goes through
            // XmlHelper.
            root.SetAttribute("filtername", _filterName);
            root.SetAttribute("filtercategory", _filterCategory);
            root.SetAttribute("height", _height.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        ///  文字列 に書式を適用する
        /// </summary>
        /// <param name="fieldValue">【fieldValue】のThis value is used for processing.</param>
        /// <param name="storeInformation">【storeInformation】のThis value is used for processing.</param>
        /// <returns>値を含むオブジェクト文字列</returns>
        public override string FormatString(object fieldValue, StoreInformation storeInformation)
        {
            // The stored value is an object reference, shown by its readable name.
            return WebHelper.GetUserReadableObjectName(ConvertHelper.ToString(fieldValue), WebProject.NonWidgetsWebProject);
        }
    }
}
