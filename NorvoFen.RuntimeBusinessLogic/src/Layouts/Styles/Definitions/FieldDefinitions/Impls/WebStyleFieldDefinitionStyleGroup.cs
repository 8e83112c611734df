/*
 * Describes a container field that groups other fields and can show them expanded, collapsed, as a
 * popup or as a dialog. Every option is read from and written to string entries in
 * DynamicSettings, with defaults supplied on read. Numbers use the invariant culture, and booleans
 * use bool.ToString. The group always behaves as a single line, and its formatted text is just its
 * label.
 */
using System.Globalization;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Tools;
using Ralvenor.VoyagerLibrary.Tools.Storage;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Core;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Impls;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Impls
{
    public class WebStyleFieldDefinitionStyleGroup : WebStyleFieldDefinitionContainerBase
    {
        public WebStyleFieldDefinitionStyleGroup(IArticleStyleLike style)
            : base(StyleFieldType.StyleGroup, style)
        {
        }

        public override bool IsCapableOfBeingResizedInY
        {
            get { return false; }
        }

        public override bool IsHtmlFieldType
        {
            get { return false; }
        }

        public override StyleFieldDefinitionPropertyGridProviderBase PropertyGridProvider
        {
            get
            {
                return new StyleFieldDefinitionPropertyGridProviderStyleGroup(this);
            }
        }

        /// <summary>
        /// Pinned to true: the getter ignores the stored value, and the setter discards its
        /// argument and stores true in the base.
        /// </summary>
        public override bool TreatAsSingleLine
        {
            get
            {
                return true;
            }
            set
            {
                base.TreatAsSingleLine = true;
            }
        }

        /// <summary>
        /// Stored as "True" or "False" by bool.ToString. The getter passes no explicit fallback.
        /// </summary>
        public bool InitiallyExpanded
        {
            get { return ConvertHelper.ToBoolean(DynamicSettings["initiallyExpanded"]); }
            set { DynamicSettings["initiallyExpanded"] = value.ToString(); }
        }

        /// <summary>
        /// Falls back to true, so a group whose setting was never written shows as a popup.
        /// </summary>
        public bool ShowAsPopup
        {
            get { return ConvertHelper.ToBoolean(DynamicSettings["showAsPopup"], true); }
            set { DynamicSettings["showAsPopup"] = value.ToString(); }
        }

        /// <summary>
        /// Falls back to false, unlike ShowAsPopup.
        /// </summary>
        public bool ShowAsDialog
        {
            get { return ConvertHelper.ToBoolean(DynamicSettings["showAsDialog"], false); }
            set { DynamicSettings["showAsDialog"] = value.ToString(); }
        }

        public string DialogTitleCaption
        {
            get { return DynamicSettings["dialogTitleCaption"]; }
            set { DynamicSettings["dialogTitleCaption"] = value; }
        }

        public string RawCollapsedDisplayName
        {
            get
            {
                return DynamicSettings["rawCollapsedDisplayName"];
            }
            set
            {
                DynamicSettings["rawCollapsedDisplayName"] = value;
            }
        }

        /// <summary>
        /// Prefers the explicit collapsed name and uses NameIntelligent when that is null or empty.
        /// For example, "" gives NameIntelligent, and "Details" gives "Details".
        /// </summary>
        public string CollapsedNameIntelligent
        {
            get
            {
                if (!string.IsNullOrEmpty(RawCollapsedDisplayName))
                    return RawCollapsedDisplayName;
                return NameIntelligent;
            }
        }
        
        /// <summary>
        /// Reads through FieldLayoutMagicValues with 0.0 as the fallback instead of the base height
        /// handling. The value is written back in invariant form.
        /// </summary>
        public override double Height
        {
            get { return FieldLayoutMagicValues.ToDouble(DynamicSettings["height"], 0.0); }
            set { DynamicSettings["height"] = value.ToString(CultureInfo.InvariantCulture); }
        }

        /// <summary>
        /// Parses with Number | AllowExponent in the invariant culture, falling back to 4. So
        /// "1.5E2" reads as 150, and "1,234.5" reads as 1234.5.
        /// </summary>
        public double ExpandedHeight
        {
            get
            {
                return ConvertHelper.ToDouble(DynamicSettings["ExpandedHeight"],
                    NumberStyles.Number | NumberStyles.AllowExponent, CultureInfo.InvariantCulture, 4);
            }
            set { DynamicSettings["ExpandedHeight"] = value.ToString(CultureInfo.InvariantCulture); }
        }

        /// <summary>
        /// The getter passes no explicit fallback, unlike the popup width and height, which use
        /// 400.
        /// </summary>
        public int PopupButtonWidthInPixel
        {
            get
            {
                return ConvertHelper.ToInt32(DynamicSettings["PopupButtonWidthInPixel"], CultureInfo.InvariantCulture);
            }
            set
            {
                DynamicSettings["PopupButtonWidthInPixel"] =
                    value.ToString(CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Falls back to 400 pixels, like PopupHeightInPixel.
        /// </summary>
        public int PopupWidthInPixel
        {
            get
            {
                return ConvertHelper.ToInt32(DynamicSettings["PopupWidthInPixel"], 400, CultureInfo.InvariantCulture);
            }
            set
            {
                DynamicSettings["PopupWidthInPixel"] =
                    value.ToString(CultureInfo.InvariantCulture);
            }
        }

        public int PopupHeightInPixel
        {
            get
            {
                return ConvertHelper.ToInt32(DynamicSettings["PopupHeightInPixel"], 400, CultureInfo.InvariantCulture);
            }
            set
            {
                DynamicSettings["PopupHeightInPixel"] =
                    value.ToString(CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Ignores the field value entirely and returns the label, or an empty string when the
        /// label is null.
        /// </summary>
        public override string FormatString(object fieldValue, WebProject webProject)
        {
            return Label ?? string.Empty;
        }
    }
}
