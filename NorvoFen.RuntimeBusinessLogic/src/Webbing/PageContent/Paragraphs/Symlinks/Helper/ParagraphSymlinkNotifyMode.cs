/*
 * Says whether a notification comes before or after a paragraph store or delete.
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Symlinks.Helper;

public enum ParagraphSymlinkNotifyMode
{
	BeforeStore,
	AfterStore,
	BeforeDelete,
	AfterDelete,
}
