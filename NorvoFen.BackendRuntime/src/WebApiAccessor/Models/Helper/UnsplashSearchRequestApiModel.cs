/*
 * A search request: query text plus page, page size, orientation, sort order and a Cache flag,
 * none of them validated here.
 */
namespace NorvoFen.BackendRuntime.WebApiAccessor.Models.Helper;

public sealed class UnsplashSearchRequestApiModel
{
    public string Query { get; set; }
    public int Page { get; set; }
    public int PerPage { get; set; } 
    public string Orientation { get; set; }
    public string OrderBy { get; set; } 
    public bool Cache { get; set; } 
}
