/*
 * Page number, page size, sort order and a Cache flag for listing photos.
 */
namespace NorvoFen.BackendRuntime.WebApiAccessor.Models.Helper;

public sealed class UnsplashPhotosRequestApiModel
{
    public int Page { get; set; }
    public int PerPage { get; set; }
    public string OrderBy { get; set; }
    public bool Cache { get; set; }
}
