using NorvoFen.LegacyRuntimeBase.Localization;
using NorvoFen.LegacyRuntimeBusinessLogic.Properties;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets.Forms;

/// <summary>
/// Represents the type of a form element
/// </summary>
public enum FormAssetElementType
{
	/// <summary>
	/// Text field
	/// </summary>
	[LocalizableDescription("Str_Description_TextField", typeof(Resources))]
	TextField = 0,

	/// <summary>
	/// Combo field
	/// </summary>
	[LocalizableDescription("Str_Description_ComboField", typeof(Resources))]
	ComboField = 1,

	/// <summary>
	/// Radio button field
	/// </summary>
	[LocalizableDescription("Str_Description_RadioField", typeof(Resources))]
	RadioField = 2,

	/// <summary>
	/// Checked field
	/// </summary>
	[LocalizableDescription("Str_Description_CheckField", typeof(Resources))]
	CheckField = 3,

	/// <summary>
	/// Hidden field
	/// </summary>
	[LocalizableDescription("Str_Description_HiddenField", typeof(Resources))]
	HiddenField = 4,

	/// <summary>
	/// Static text field
	/// </summary>
	[LocalizableDescription("Str_Description_DescriptionField", typeof(Resources))]
	DescriptionField = 5,

	/// <summary>
	/// Separator field
	/// </summary>
	[LocalizableDescription("Str_Description_SeparatorField", typeof(Resources))]
	SeparatorField = 6,

	/// <summary>
	/// File upload field
	/// </summary>
	[LocalizableDescription("Str_Description_FileUploadField", typeof(Resources))]
	FileUploadField = 7,
}
