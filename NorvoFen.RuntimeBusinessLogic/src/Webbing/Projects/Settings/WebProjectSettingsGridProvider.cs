/*
 * Exposes a WebProjectSettings object to a property grid as seven editable properties, each of
 * which forwards its getter and setter to the matching member of the wrapped settings. The
 * attributes on each property hold no data of their own. They tell the grid which localized
 * category, name and description to show, which converter turns the value into display text and
 * choices, and which default value to compare against. The wrapper holds no state beyond the
 * settings reference.
 */
using System.ComponentModel;
using NorvoFen.RuntimeBase.Localization;
using NorvoFen.RuntimeBusinessLogic.AppHost;
using NorvoFen.RuntimeBusinessLogic.Template.Layouts;
using Ralvenor.EnterpriseLibrary.Tools;
using NorvoFen.RuntimeBusinessLogic.Properties;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.OperationalAspects.Versioning;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Settings
{
    /// <summary>
    /// Web project settings grid provider.
    /// </summary>
    public sealed class WebProjectSettingsGridProvider
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="WebProjectSettingsGridProvider"/> class.
        /// </summary>
        public WebProjectSettingsGridProvider(WebProjectSettings settings)
        {
            // Every property below reads and writes this settings object directly, so grid edits
            // take effect on it at once.
            _settings = settings;
        }
        #endregion Constructor

        #region Public properties

        /// <summary>
        /// Category, display name and description are resource keys looked up in Resources, not
        /// literal text.
        /// </summary>
        [LocalizableCategory("Str_Category_Settings", typeof(Resources))]
        [LocalizableDisplayName("Str_StoreDependencyDirtyReason_DisplayName", typeof(Resources))]
        [LocalizableDescription("Str_StoreDependencyDirtyReason_Description", typeof(Resources))]
        [TypeConverter(typeof(BooleanLocalizedConverter))]
        [Browsable(true)]
        [DefaultValue(false)]
        public bool StoreDependencyDirtyReason
        {
            // Nothing is cached here, so the grid shows whatever the settings hold at the moment
            // it reads.
            get { return _settings.StoreDependencyDirtyReason; }
            // No validation happens here; the value goes to the settings unchanged.
            set { _settings.StoreDependencyDirtyReason = value; }
        }

        /// <summary>
        /// The declared default is true here, unlike the false default of
        /// StoreDependencyDirtyReason.
        /// </summary>
        [LocalizableCategory("Str_Category_Settings", typeof(Resources))]
        [LocalizableDisplayName("Str_IsBatchProcessingEnabled_DisplayName", typeof(Resources))]
        [LocalizableDescription("Str_IsBatchProcessingEnabled_Description", typeof(Resources))]
        [TypeConverter(typeof(BooleanLocalizedConverter))]
        [Browsable(true)]
        [DefaultValue(true)]
        public bool IsBatchProcessingEnabled
        {
            // Like the other boolean properties, the localized converter turns the value into
            // display text, while the stored value stays a plain bool.
            get { return _settings.IsBatchProcessingEnabled; }
            set { _settings.IsBatchProcessingEnabled = value; }
        }

        /// <summary>
        /// The converter offers the available encodings as choices. The value is stored as the raw
        /// encoding name string.
        /// </summary>
        [LocalizableCategory("Str_Category_Settings", typeof(Resources))]
        [LocalizableDisplayName("Str_WrittenTextFileEncoding_DisplayName", typeof(Resources))]
        [LocalizableDescription("Str_WrittenTextFileEncoding_Description", typeof(Resources))]
        [TypeConverter(typeof(AvailableEncodingsConverter))]
        [Browsable(true)]
        [DefaultValue("utf-8")]
        public string WrittenTextFileEncoding
        {
            // Reads and writes the raw name, not a resolved encoding object.
            get { return _settings.RawWrittenTextFileEncoding; }
            // Any string is passed through unchanged; the setter does not check it against the
            // converter's list of encodings.
            set { _settings.RawWrittenTextFileEncoding = value; }
        }

        /// <summary>
        /// The default true matches the default of the other boolean settings except
        /// StoreDependencyDirtyReason.
        /// </summary>
        [LocalizableCategory("Str_Category_Settings", typeof(Resources))]
        [LocalizableDisplayName("Str_WriteTextFilesWithBomIfApplicable_DisplayName", typeof(Resources))]
        [LocalizableDescription("Str_WriteTextFilesWithBomIfApplicable_Description", typeof(Resources))]
        [TypeConverter(typeof(BooleanLocalizedConverter))]
        [Browsable(true)]
        [DefaultValue(true)]
        public bool WriteTextFilesWithBomIfApplicable
        {
            // Forwards straight to the settings member of the same name.
            get { return _settings.WriteTextFilesWithBomIfApplicable; }
            set { _settings.WriteTextFilesWithBomIfApplicable = value; }
        }

        /// <summary>
        /// Same pattern as the other boolean settings: the getter and setter go straight to the
        /// settings.
        /// </summary>
        [LocalizableCategory("Str_Category_Settings", typeof(Resources))]
        [LocalizableDisplayName("Str_UseRenderCache_DisplayName", typeof(Resources))]
        [LocalizableDescription("Str_UseRenderCache_Description", typeof(Resources))]
        [TypeConverter(typeof(BooleanLocalizedConverter))]
        [Browsable(true)]
        [DefaultValue(true)]
        public bool UseRenderCache
        {
            // The getter reports the settings' current value, not the declared default.
            get { return _settings.UseRenderCache; }
            set { _settings.UseRenderCache = value; }
        }

        /// <summary>
        /// Same forwarding pattern under the settings category.
        /// </summary>
        [LocalizableCategory("Str_Category_Settings", typeof(Resources))]
        [LocalizableDisplayName("Str_ShowInheritedAttributes_DisplayName", typeof(Resources))]
        [LocalizableDescription("Str_ShowInheritedAttributes_Description", typeof(Resources))]
        [TypeConverter(typeof(BooleanLocalizedConverter))]
        [Browsable(true)]
        [DefaultValue(true)]
        public bool ShowInheritedAttributes
        {
            // The grid reads this whenever it refreshes, so edits made to the settings elsewhere
            // show up here.
            get { return _settings.ShowInheritedAttributes; }
            set { _settings.ShowInheritedAttributes = value; }
        }

        /// <summary>
        /// Shown under the design category, not the settings category like the others.
        /// </summary>
        [LocalizableCategory("Str_Category_Design", typeof(Resources))]
        [LocalizableDisplayName("Str_AllowChangingOfLayout_DisplayName", typeof(Resources))]
        [LocalizableDescription("Str_AllowChangingOfLayout_Description", typeof(Resources))]
        [TypeConverter(typeof(BooleanLocalizedConverter))]
        [Browsable(true)]
        [DefaultValue(true)]
        public bool AllowChangingOfLayout
        {
            // Writing here changes the shared settings object, just as the properties in the
            // settings category do.
            get { return _settings.AllowChangingOfLayout; }
            set { _settings.AllowChangingOfLayout = value; }
        }
        #endregion Public properties

        #region Fields

        /// <summary>
        /// Set once in the constructor and never checked for null, so a null settings object makes
        /// the first property access throw a NullReferenceException.
        /// </summary>
        private readonly WebProjectSettings _settings;
        #endregion Fields
    }
}
