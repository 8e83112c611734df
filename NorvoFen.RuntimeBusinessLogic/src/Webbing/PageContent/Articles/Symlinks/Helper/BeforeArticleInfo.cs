/*
 * Records an article's ID, target ID, target flag and store information. A positive target ID
 * marks a symlink, and an ID of zero or below marks a new article.
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Symlinks.Helper;

using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;

internal sealed class BeforeArticleInfo
{
	//
	// Properties
	//
	public int ArticleID
	{
		get;
		set;
	}

	public int TargetArticleID
	{
		get;
		set;
	}

	public bool IsTarget
	{
		get;
		set;
	}

	public bool IsSymlink
	{
		get
		{
			return TargetArticleID > 0;
		}
	}

	public bool IsNew
	{
		get
		{
			return ArticleID <= 0;
		}
	}

	public StoreInformation StoreInformation
	{
		get;
		set;
	}
}
