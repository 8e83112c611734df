using System.ComponentModel;
using Ralvenor.VoyagerLibrary.Tools;
using NorvoFen.RuntimeBase.Localization;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Styles.FieldDefinitions.GridProvider
{
    /// <summary>
    /// Shows a single-line field definition in a property grid. It adds password, maximum-length
    /// and placeholder settings, and each one reads from and writes to the typed owner.
    /// </summary>
    public class StyleFieldDefinitionSingleLinePropertyGridProvider : StyleFieldDefinitionPropertyGridProviderGeneralPurposeBase
    {
        protected internal StyleFieldDefinitionSingleLinePropertyGridProvider(WebStyleFieldDefinitionBase owner)
            : base(owner) { }

        /// <summary>
        /// Typed shadow of the base Owner. The cast throws if the provider wraps another definition
        /// type.
        /// </summary>
        [Browsable(false)] protected WebStyleFieldDefinitionSingleLine Owner { get { return (WebStyleFieldDefinitionSingleLine)base.Owner; } }

        /// <summary>
        /// DefaultValue(false) makes an unset password flag count as unmodified in the grid.
        /// </summary>
        [LocalizableDisplayName("Str_StyleFieldGridProvider_DisplayName_IsPassword", typeof(StyleFieldResources))]
        [DefaultValue(false)]
        [TypeConverter(typeof(BooleanLocalizedConverter))]
        [LocalizableCategory("Str_StyleFieldGridProvider_Category_Standard", typeof(StyleFieldResources))]
        public bool IsPassword { get { return Owner.IsPassword; } set { Owner.IsPassword = value; } }

        /// <summary>
        /// Virtual so a derived provider can override it. DefaultValue(0) makes the grid treat 0 as
        /// unmodified. What a limit of 0 means is decided by the owner, not here.
        /// </summary>
        [DefaultValue(0)]
        [LocalizableCategory("Str_StyleFieldGridProvider_Category_Validation", typeof(StyleFieldResources))]
        [LocalizableDisplayName("Str_StyleFieldGridProvider_DisplayName_MaxCharacters", typeof(StyleFieldResources))]
        public virtual int MaxCharacters { get { return Owner.MaxCharacters; } set { Owner.MaxCharacters = value; } }

        /// <summary>
        /// An empty placeholder counts as the default value in the grid.
        /// </summary>
        [LocalizableCategory("Str_StyleFieldGridProvider_Category_Standard", typeof(StyleFieldResources))]
        [LocalizableDisplayName("Str_StyleFieldGridProvider_DisplayName_PlaceholderText", typeof(StyleFieldResources))]
        [DefaultValue("")]
        public string PlaceholderText { get { return Owner.PlaceholderText; } set { Owner.PlaceholderText = value; } }
    }
}
