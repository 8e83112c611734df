/*
 * Exposes a style group field definition to a property grid. It derives from the multi-line base
 * but hides that base's size, height type, single-line, required, search, internal information,
 * validation, default value, user info and reset settings. ShowGroups returns false. Its own
 * properties set the collapsed caption, popup size and button width, expanded height and its unit,
 * the initial expanded state and the popup and dialog flags. All of them pass through to the typed
 * owner.
 */
using System.ComponentModel;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Tools;
using NorvoFen.RuntimeBase.Localization;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Impls;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Core;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Impls
{
    public class StyleFieldDefinitionPropertyGridProviderStyleGroup : StyleFieldDefinitionPropertyGridProviderBaseMultiLine
    {
        /// <summary>
        /// Cast from base.Owner on every access, so an owner that is not a
        /// WebStyleFieldDefinitionStyleGroup fails here rather than in the constructor.
        /// </summary>
        [Browsable(false)]
        private WebStyleFieldDefinitionStyleGroup Owner => (WebStyleFieldDefinitionStyleGroup)base.Owner;

        protected internal StyleFieldDefinitionPropertyGridProviderStyleGroup(WebStyleFieldDefinitionBase owner)
            : base(owner)
        {
        }

        /// <summary>
        /// Always returns false regardless of any base state, and Browsable(false) keeps it off the
        /// grid.
        /// </summary>
        [Browsable(false)]
        public override bool ShowGroups
        {
            get { return false; }
        }

        /// <summary>
        /// Binds to Owner.RawCollapsedDisplayName, so the grid edits that stored value directly; an
        /// empty string is the grid's default.
        /// </summary>
        [LocalizableCategory("Category_Standard", typeof(StyleFieldResources))]
        [LocalizableDisplayName("DisplayName_CollapsedDisplayName", typeof(StyleFieldResources))]
        [DefaultValue("")]
        public string CollapsedDisplayName
        {
            get { return Owner.RawCollapsedDisplayName; }
            set { Owner.RawCollapsedDisplayName = value; }
        }


        #region unsupported

        /// <summary>
        /// Each hidden override in this region forwards to the base, so values set from code are
        /// kept and only the grid listing changes.
        /// </summary>
        [Browsable(false)]
        public override bool TreatAsSingleLine
        {
            get { return base.TreatAsSingleLine; }
            set { base.TreatAsSingleLine = value; }
        }

        [Browsable(false)]
        public override double Width
        {
            get { return base.Width; }
            set { base.Width = value; }
        }

        [Browsable(false)]
        public override double Height
        {
            get { return base.Height; }
            set { base.Height = value; }
        }

        [Browsable(false)]
        public override bool IsRequired
        {
            get { return base.IsRequired; }
            set { base.IsRequired = value; }
        }

        [Browsable(false)]
        public override bool IsRequiredOnlyWhenHeadlineIsEmpty
        {
            get { return base.IsRequiredOnlyWhenHeadlineIsEmpty; }
            set { base.IsRequiredOnlyWhenHeadlineIsEmpty = value; }
        }

        [Browsable(false)]
        public override string InternalInformation
        {
            get { return base.InternalInformation; }
        }

        [Browsable(false)]
        public override bool IncludeInSearchIndex
        {
            get { return base.IncludeInSearchIndex; }
            set { base.IncludeInSearchIndex = value; }
        }

        [Browsable(false)]
        public override HeightType LayoutHeightType
        {
            get { return base.LayoutHeightType; }
            set { base.LayoutHeightType = value; }
        }

        #endregion

        #region StyleGroup specific

        /// <summary>
        /// Mapped to Owner.PopupWidthInPixel; 400 is only the grid's default for bold display and
        /// Reset, not a value assigned to the owner, and no range is checked here.
        /// </summary>
        [LocalizableCategory("Category_Standard", typeof(StyleFieldResources))]
        [LocalizableDisplayName("DisplayName_PopupWidth", typeof(StyleFieldResources))]
        [DefaultValue(400)]
        public int PopupWidth
        {
            get { return Owner.PopupWidthInPixel; }
            set { Owner.PopupWidthInPixel = value; }
        }

        [LocalizableCategory("Category_Standard", typeof(StyleFieldResources))]
        [LocalizableDisplayName("DisplayName_PopupHeight", typeof(StyleFieldResources))]
        [DefaultValue(400)]
        public int PopupHeight
        {
            get { return Owner.PopupHeightInPixel; }
            set { Owner.PopupHeightInPixel = value; }
        }

        /// <summary>
        /// The number is not converted when the unit changes: the default 4 is paired with Zeilen,
        /// and after a switch to Pixel the same 4 stays in the owner.
        /// </summary>
        [LocalizableCategory("Category_Standard", typeof(StyleFieldResources))]
        [LocalizableDisplayName("DisplayName_ExpandedHeight", typeof(StyleFieldResources))]
        [DefaultValue(4d)]
        public double ExpandedHeight
        {
            get { return Owner.ExpandedHeight; }
            set { Owner.ExpandedHeight = value; }
        }

        /// <summary>
        /// Stored in the owner as a bool, not as the enum. The getter yields Zeilen when
        /// TreatExpandedHeightAsPixel is false and Pixel when it is true. The setter stores true
        /// only for Pixel, so any other HeightType value comes back as Zeilen.
        /// </summary>
        [LocalizableCategory("Category_Standard", typeof(StyleFieldResources))]
        [LocalizableDisplayName("DisplayName_ExpandedLayoutHeightType", typeof(StyleFieldResources))]
        [DefaultValue(HeightType.Zeilen)]
        public HeightType ExpandedLayoutHeightType
        {
            get { return Owner.TreatExpandedHeightAsPixel == false ? HeightType.Zeilen : HeightType.Pixel; }
            set { Owner.TreatExpandedHeightAsPixel = value == HeightType.Pixel; }
        }

        /// <summary>
        /// BooleanLocalizedConverter converts between the bool and the text the grid shows;
        /// Owner.InitiallyExpanded receives the value unchanged.
        /// </summary>
        [LocalizableCategory("Category_Standard", typeof(StyleFieldResources))]
        [LocalizableDisplayName("DisplayName_InitiallyExpanded", typeof(StyleFieldResources))]
        [TypeConverter(typeof(BooleanLocalizedConverter))]
        [DefaultValue(false)]
        public bool InitiallyExpanded
        {
            get { return Owner.InitiallyExpanded; }
            set { Owner.InitiallyExpanded = value; }
        }

        /// <summary>
        /// ShowAsPopup and ShowAsDialog are separate flags that both default to true in the grid;
        /// this class does not make them exclusive, so both may be set at once.
        /// </summary>
        [LocalizableCategory("Category_Standard", typeof(StyleFieldResources))]
        [LocalizableDisplayName("DisplayName_ShowAsPopup", typeof(StyleFieldResources))]
        [TypeConverter(typeof(BooleanLocalizedConverter))]
        [DefaultValue(true)]
        public bool ShowAsPopup
        {
            get { return Owner.ShowAsPopup; }
            set { Owner.ShowAsPopup = value; }
        }

        [LocalizableCategory("Category_Standard", typeof(StyleFieldResources))]
        [LocalizableDisplayName("DisplayName_ShowAsDialog", typeof(StyleFieldResources))]
        [TypeConverter(typeof(BooleanLocalizedConverter))]
        [DefaultValue(true)]
        public bool ShowAsDialog
        {
            get { return Owner.ShowAsDialog; }
            set { Owner.ShowAsDialog = value; }
        }

        /// <summary>
        /// The grid default is 0, and the value goes to Owner.PopupButtonWidthInPixel with no range
        /// check here.
        /// </summary>
        [LocalizableCategory("Category_Standard", typeof(StyleFieldResources))]
        [LocalizableDisplayName("DisplayName_PopupButtonWidth", typeof(StyleFieldResources))]
        [DefaultValue(0)]
        public int PopupButtonWidth
        {
            get { return Owner.PopupButtonWidthInPixel; }
            set { Owner.PopupButtonWidthInPixel = value; }
        }

        /// <summary>
        /// The validation, default value, user info and reset overrides below sit in the StyleGroup
        /// region but work like the hidden ones above: they forward to the base and only hide the
        /// entries.
        /// </summary>
        [Browsable(false)]
        public override string ValidationExpression
        {
            get { return base.ValidationExpression; }
            set { base.ValidationExpression = value; }
        }

        [Browsable(false)]
        public override string ValidationFlags
        {
            get { return base.ValidationFlags; }
            set { base.ValidationFlags = value; }
        }

        [Browsable(false)]
        public override string ValidationHelpText
        {
            get { return base.ValidationHelpText; }
            set { base.ValidationHelpText = value; }
        }

        [Browsable(false)]
        public override string DefaultValue
        {
            get { return base.DefaultValue; }
            set { base.DefaultValue = value; }
        }

        [Browsable(false)]
        public override string UserInfoText
        {
            get { return base.UserInfoText; }
            set { base.UserInfoText = value; }
        }

        [Browsable(false)]
        public override bool AllowReset
        {
            get { return base.AllowReset; }
            set { base.AllowReset = value; }
        }

        #endregion
    }
}
