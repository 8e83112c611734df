using NorvoFen.CommonInterfaces;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Common;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Misc;

/// <summary>
/// Common interface for all objects that provide
/// information to make a live/dynamic dialog from them.
/// </summary>
public interface IDynamicDialogPartProvider
{
	/// <summary>
	/// The style of an element part that is to be presented as a live/dynamic dialog.
	/// </summary>
	WebStyleBase ElementStyle { get; }

	/// <summary>
	/// List of values of the dialog part provider. Refer to the entries in the style for their definition.
	/// </summary>
	StringObjectDictionary ElementValues { get; }

	// service functions which may return null values...

	/// <summary>
	/// The webpageitem of the dialog part provider.
	/// </summary>
	WebPageItem PageItem { get; }
}
