/*
 * Says whether a notification comes before or after a container store or delete.
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Containers.Symlinks.Helper;

public enum ContainerSymlinkNotifyMode
{
	BeforeStore,
	AfterStore,
	BeforeDelete,
	AfterDelete,
}
