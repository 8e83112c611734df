/*
 * Says whether a notification comes before or after a column store or delete.
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns.Symlinks.Helper;

public enum ParagraphColumnSymlinkNotifyMode
{
	BeforeStore,
	AfterStore,
	BeforeDelete,
	AfterDelete,
}
