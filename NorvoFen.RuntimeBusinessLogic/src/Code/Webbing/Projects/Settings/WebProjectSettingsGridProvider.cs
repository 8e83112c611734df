/*
 * Exposes a fixed set of WebProjectSettings values as properties for a Windows Forms PropertyGrid.
 * Each getter and setter forwards straight to the wrapped settings object, so edits in the grid
 * apply immediately and this class keeps no state of its own. The Localizable attributes look up
 * category, display name and description by resource key in Resources. BooleanLocalizedConverter
 * renders the boolean flags as localized text.
 */
using System.ComponentModel;
using System.Windows.Forms;

using Zeta.EnterpriseLibrary.Common;
using Zeta.EnterpriseLibrary.Tools;

using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Security;
using NorvoFen.RuntimeBusinessLogic.Properties;

using NorvoFen.RuntimeBase.Code.Localization;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects.Settings
{
	public sealed class WebProjectSettingsGridProvider
	{
		#region m_Settings

		/// <summary>
		/// Every property reads and writes this object directly; nothing is buffered.
		/// </summary>
		private readonly WebProjectSettings _settings;

		#endregion

		#region ctor

		public WebProjectSettingsGridProvider ( WebProjectSettings settings )
		{
			_settings = settings;
		}

		#endregion

		#region StoreDependencyDirtyReason

		/// <summary>
		/// DefaultValue tells the grid which value to show as non-default (bold) and what Reset
		/// restores. It does not initialise the setting, which here defaults to false unlike most
		/// flags.
		/// </summary>
		[LocalizableCategory ( "Str_Category_Settings", typeof ( Resources ) )]
		[Browsable ( true )]
		[TypeConverter ( typeof ( BooleanLocalizedConverter ) )]
		[LocalizableDescription ( "Str_StoreDependencyDirtyReason_Description", typeof ( Resources ) )]
		[LocalizableDisplayName ( "Str_StoreDependencyDirtyReason_DisplayName", typeof ( Resources ) )]
		[DefaultValue ( false )]

		public bool StoreDependencyDirtyReason
		{
			get
			{
				return _settings.StoreDependencyDirtyReason;
			}
			set
			{
				_settings.StoreDependencyDirtyReason = value;
			}
		}

		#endregion

		#region IsBatchProcessingEnabled

		/// <summary>
		/// Default shown to the grid is true; the actual value comes from the settings object.
		/// </summary>
		[LocalizableCategory ( "Str_Category_Settings", typeof ( Resources ) )]
		[Browsable ( true )]
		[TypeConverter ( typeof ( BooleanLocalizedConverter ) )]
		[LocalizableDescription ( "Str_IsBatchProcessingEnabled_Description", typeof ( Resources ) )]
		[LocalizableDisplayName ( "Str_IsBatchProcessingEnabled_DisplayName", typeof ( Resources ) )]
		[DefaultValue ( true )]

		public bool IsBatchProcessingEnabled
		{
			get
			{
				return _settings.IsBatchProcessingEnabled;
			}
			set
			{
				_settings.IsBatchProcessingEnabled = value;
			}
		}

		#endregion

		#region WrittenTextFileEncoding

		/// <summary>
		/// Maps to the raw encoding string rather than a resolved encoding.
		/// AvailableEncodingsConverter supplies the choices, and "utf-8" is the value the grid
		/// treats as default.
		/// </summary>
		[LocalizableCategory ( "Str_Category_Settings", typeof ( Resources ) )]
		[Browsable ( true )]
		[LocalizableDescription ( "Str_WrittenTextFileEncoding_Description", typeof ( Resources ) )]
		[LocalizableDisplayName ( "Str_WrittenTextFileEncoding_DisplayName", typeof ( Resources ) )]
		[DefaultValue ( "utf-8" )]
		[TypeConverter ( typeof ( AvailableEncodingsConverter ) )]
		public string WrittenTextFileEncoding
		{
			get
			{
				return _settings.RawWrittenTextFileEncoding;
			}
			set
			{
				_settings.RawWrittenTextFileEncoding = value;
			}
		}

		#endregion

		#region WriteTextFilesWithBomIfApplicable

		/// <summary>
		/// Grid-facing flag forwarded to the setting of the same name; default shown as true.
		/// </summary>
		[LocalizableCategory("Str_Category_Settings", typeof(Resources))]
		[Browsable(true)]
		[TypeConverter(typeof(BooleanLocalizedConverter))]
		[LocalizableDescription("Str_WriteTextFilesWithBomIfApplicable_Description", typeof(Resources))]
		[LocalizableDisplayName("Str_WriteTextFilesWithBomIfApplicable_DisplayName", typeof(Resources))]
		[DefaultValue(true)]
		public bool WriteTextFilesWithBomIfApplicable
		{
			get
			{
				return _settings.WriteTextFilesWithBomIfApplicable;
			}
			set
			{
				_settings.WriteTextFilesWithBomIfApplicable = value;
			}
		}

		#endregion

		#region UseRenderCache

		/// <summary>
		/// Forwarded unchanged; the grid treats true as the default.
		/// </summary>
		[LocalizableCategory ( "Str_Category_Settings", typeof ( Resources ) )]
		[Browsable ( true )]
		[TypeConverter ( typeof ( BooleanLocalizedConverter ) )]
		[LocalizableDescription ( "Str_UseRenderCache_Description", typeof ( Resources ) )]
		[LocalizableDisplayName ( "Str_UseRenderCache_DisplayName", typeof ( Resources ) )]
		[DefaultValue ( true )]

		public bool UseRenderCache
		{
			get
			{
				return _settings.UseRenderCache;
			}
			set
			{
				_settings.UseRenderCache = value;
			}
		}

		#endregion

		#region ShowInheritedAttributes

		/// <summary>
		/// Forwarded unchanged; the grid treats true as the default.
		/// </summary>
		[LocalizableCategory ( "Str_Category_Settings", typeof ( Resources ) )]
		[Browsable ( true )]
		[TypeConverter ( typeof ( BooleanLocalizedConverter ) )]
		[LocalizableDescription ( "Str_ShowInheritedAttributes_Description", typeof ( Resources ) )]
		[LocalizableDisplayName ( "Str_ShowInheritedAttributes_DisplayName", typeof ( Resources ) )]
		[DefaultValue ( true )]

		public bool ShowInheritedAttributes
		{
			get
			{
				return _settings.ShowInheritedAttributes;
			}
			set
			{
				_settings.ShowInheritedAttributes = value;
			}
		}

		#endregion

		#region AllowChangingOfLayout

		/// <summary>
		/// The only property here placed in the Design category; all the others sit under Settings.
		/// </summary>
		[LocalizableCategory("Str_Category_Design", typeof(Resources))]
		[Browsable(true)]
		[TypeConverter(typeof(BooleanLocalizedConverter))]
		[LocalizableDescription("Str_AllowChangingOfLayout_Description", typeof(Resources))]
		[LocalizableDisplayName("Str_AllowChangingOfLayout_DisplayName", typeof(Resources))]
		[DefaultValue(true)]
		public bool AllowChangingOfLayout
		{
			get
			{
				return _settings.AllowChangingOfLayout;
			}
			set
			{
				_settings.AllowChangingOfLayout = value;
			}
		}

		#endregion
	}
}
