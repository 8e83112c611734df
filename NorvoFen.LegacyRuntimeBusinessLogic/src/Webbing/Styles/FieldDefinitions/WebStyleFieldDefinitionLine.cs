using System.Globalization;
using System.Xml;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.LegacyRuntimeBusinessLogic.Properties;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles.FieldDefinitions.GridProvider;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles.FieldDefinitions
{
    /// <summary>
    /// Separator line field. It is GUI only, label-less and single-line, and has a configurable
    /// height and line visibility.
    /// </summary>
    public class WebStyleFieldDefinitionLine : WebStyleFieldDefinitionBase
    {
        /// <summary>
        /// Defaults of height 1 and a visible line apply when the attributes are missing or before
        /// loading.
        /// </summary>
        private double _height = 1;
        private bool _showLine = true;

        public WebStyleFieldDefinitionLine(WebStyleBase style)
            : base(StyleFieldType.Line, style)
        {
            Name = Resources.SR_WebStyleFieldDefinitionLine_WebStyleFieldDefinitionLine_Separator;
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
        ///  初期 高さ
        /// </summary>
        public override double InitialHeight
        {
            get { return _height; }
            set { _height = value; }
        }

        /// <summary>
        ///  ライン show する
        /// </summary>
        public bool ShowLine
        {
            get { return _showLine; }
            set { _showLine = value; }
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
            get { return new StyleFieldDefinitionLinePropertyGridProvider(this); }
        }

        /// <summary>
        ///  has label
        /// </summary>
        public override bool HasLabel
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        ///  指定型が for GUI only か を決める
        /// </summary>
        /// <returns>指定型が for GUI only なら true , それ以外なら false </returns>
        public override bool IsForGuiOnly
        {
            get { return true; }
        }

        /// <summary>
        ///  単一行として扱う
        /// </summary>
        public override bool TreatAsSingleLine
        {
            get { return true; }
            // Any value that is assigned is ignored, and true is forced.
            set { base.TreatAsSingleLine = true; }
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
        ///  値を読込む
        /// </summary>
        /// <param name="root">【root】のThis value is used for processing.</param>
        public override void LoadValues(XmlNode root)
        {
            base.LoadValues(root);
            if (root.Attributes != null)
            {
                // Unlike the image field, no minimum height is enforced, so a stored 0 or a
                // negative value stays.
                XmlHelper.ReadAttribute(CultureInfo.InvariantCulture, out _height, root.Attributes["height"]);
                // Read with invariant culture to match the "True"/"False" text that StoreValues
                // writes.
                XmlHelper.ReadAttribute(CultureInfo.InvariantCulture, out _showLine, root.Attributes["showline"]);
            }
        }

        /// <summary>
        ///  値を保存する
        /// </summary>
        /// <param name="root">【root】のThis value is used for processing.</param>
        public override void StoreValues(XmlElement root)
        {
            base.StoreValues(root);
            root.SetAttribute("height", _height.ToString(CultureInfo.InvariantCulture));
            root.SetAttribute("showline", _showLine.ToString(CultureInfo.InvariantCulture));
        }
    }
}
