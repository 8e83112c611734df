/*
 * Says whether a notification comes before or after an article store or delete.
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Symlinks.Helper;

public enum ArticleSymlinkNotifyMode
{
	BeforeStore,
	AfterStore,
	BeforeDelete,
	AfterDelete,
}
