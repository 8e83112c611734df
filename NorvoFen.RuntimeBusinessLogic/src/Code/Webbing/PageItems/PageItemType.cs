using NorvoFen.RuntimeBase.Code.Localization;
using Resources=NorvoFen.RuntimeBusinessLogic.Properties.Resources;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.PageItems
{
	/// <summary>
	/// Page item types
	/// </summary>
	public enum PageItemType : int
	{
		/// <summary>
		/// Article based on the styles concept
		/// </summary>
		[LocalizableDescription("Str_Description_Article", typeof(Resources))]
		Article,
		/// <summary>
		/// Column based
		/// </summary>
		[LocalizableDescription("Str_Description_Database", typeof(Resources))]
		Database,
	}
}
