using NorvoFen.RuntimeBase.Code.Localization;
using Resources=NorvoFen.RuntimeBusinessLogic.Properties.Resources;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.Pages
{
	/// <summary>
	/// Different types of pages
	/// </summary>
	public enum PageType:int
	{
		/// <summary>
		/// Regular page, contains content
		/// </summary>
		[LocalizableDescription("Str_Description_Page", typeof(Resources))]
		Page,
		/// <summary>
		/// Project folder, used for ordering pages in hierarchies (like directories in a file system)
		/// </summary>
		[LocalizableDescription("Str_Description_ProjectFolder", typeof(Resources))]
		ProjectFolder
	}
}
