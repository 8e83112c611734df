using NorvoFen.LegacyRuntimeBase.Localization;
using NorvoFen.LegacyRuntimeBusinessLogic.Properties;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Core;

/// <summary>
/// Describes the cause of a page dirty emit.
/// </summary>
public enum PageDirtyReason
{
	/// <summary>
	/// None.
	/// </summary>
	[LocalizableDescription("Str_Description_Unknown", typeof(Resources))]
	Unknown = 0,

	/// <summary>
	/// The page or an item on the page has been modified.
	/// </summary>
	[LocalizableDescription("Str_Description_PageItemModified", typeof(Resources))]
	PageItemModified = 1,

	/// <summary>
	/// Something relative to navigation has changed, a page, folder or article has been set in or out of navigation.
	/// </summary>
	[LocalizableDescription("Str_Description_PageNavigation", typeof(Resources))]
	PageNavigation = 2,

	/// <summary>
	/// A reference to the page has changed.
	/// </summary>
	[LocalizableDescription("Str_Description_PageReference", typeof(Resources))]
	PageReference = 3,

	/// <summary>
	/// The page itself has been changed (e.g. a tag of the page).
	/// </summary>
	[LocalizableDescription("Str_Description_PageSelfModified", typeof(Resources))]
	PageSelfModified = 4,
}
