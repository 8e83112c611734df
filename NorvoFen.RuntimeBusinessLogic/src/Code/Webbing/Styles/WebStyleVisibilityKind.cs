using NorvoFen.RuntimeBase.Code.Localization;
using Resources=NorvoFen.RuntimeBusinessLogic.Properties.Resources;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.Styles
{
	/// <summary>
	/// Defines the visibility of a style's field answer
	/// </summary>
	public enum WebStyleVisibilityKind
	{
		/// <summary>
		/// Visible everywhere (website / steering)
		/// </summary>
		[LocalizableDescription("Str_Description_Normal", typeof(Resources))]
		Normal,

		/// <summary>
		/// Visible only inside the steering (user interface)
		/// </summary>
		[LocalizableDescription("Str_Description_Internal", typeof(Resources))]
		Internal,

		/// <summary>
		/// Visible everywhere
		/// </summary>
		[LocalizableDescription("Str_Description_All", typeof(Resources))]
		All
	}
}
