using Newtonsoft.Json;
using NorvoFen.RuntimeBase.Caching;
using NorvoFen.RuntimeBusinessLogic.Layouts.Scopes;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles.Downloading;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles
{
	/// <summary>
	/// Class WebStyleManagerContext
	/// </summary>
	public sealed class WebStyleManagerContext
	{
		/// <summary>
		/// Das Webprojekt
		/// </summary>
		[JsonIgnore]
		public WebProject? WebProject { get; init; }

		/// <summary>
		/// Der Widgetdownloader für einzelen Widgets
		/// </summary>
		[JsonIgnore]
		public ISingleWidgetDownloadProcessImplementer? WidgetDownloader { get; init; }

		/// <summary>
		/// Die Caching-Umgebung, welche ein Share einer normalen Anwendung enthält
		/// </summary>
		[JsonIgnore]
		public ICachingEnvironment? CachingEnvironment { get; init; }

		/// <summary>
		/// Must not be null when the manager is built: the constructor throws on a missing
		/// SearchContext or WebProject.
		/// </summary>
		[JsonIgnore]
		public FolderScopeSearchContext? SearchContext { get; init; }
	}
}
