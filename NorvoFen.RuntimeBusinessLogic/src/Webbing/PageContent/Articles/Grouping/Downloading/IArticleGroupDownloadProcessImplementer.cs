using Ralvenor.VoyagerLibrary.Common.IO;

using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Grouping.Downloading;

/// <summary>
///  <b>Important:</b> All access in here is readonly!
/// </summary>
public interface IArticleGroupDownloadProcessImplementer
{
	/// <summary>
	/// Returns a bool for the given group; implementations must only read the project and group,
	/// never change them.
	/// </summary>
	bool CheckDownloadArticleGroup( WebProject webProject, ArticleGroup articleGroup, Cancelable progressAction );
}
