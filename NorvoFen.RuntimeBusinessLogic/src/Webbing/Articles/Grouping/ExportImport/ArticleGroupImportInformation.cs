using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Grouping.ExportImport
{
	/// <summary>
	/// Accepts all necessary input to import the article group
	/// </summary>
	public sealed class ArticleGroupImportInformation
	{
		/// <summary>
		/// Gets or sets the article group.
		/// </summary>
		/// <value>
		/// The article group.
		/// </value>
		public ArticleGroup ArticleGroup { get; set; }

		/// <summary>
		/// Gets or sets the project.
		/// </summary>
		/// <value>
		/// The project.
		/// </value>
		public WebProject Project { get; set; }

		/// <summary>
		/// Gets or sets the page.
		/// </summary>
		/// <value>
		/// The page.
		/// </value>
		public WebPage Page { get; set; }

		/// <summary>
		/// Gets or sets the area name.
		/// </summary>
		/// <value>
		/// The name of the area.
		/// </value>
		public string AreaName { get; set; }
	}
}
