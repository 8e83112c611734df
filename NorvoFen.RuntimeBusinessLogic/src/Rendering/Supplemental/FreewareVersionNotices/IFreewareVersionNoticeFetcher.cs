/*
 * Declares a fetcher that returns a version notice for freeware builds.
 */
namespace NorvoFen.RuntimeBusinessLogic.Rendering.Supplemental.FreewareVersionNotices;

public interface IFreewareVersionNoticeFetcher
{
	FetchedVersionNotice Fetch();
}
