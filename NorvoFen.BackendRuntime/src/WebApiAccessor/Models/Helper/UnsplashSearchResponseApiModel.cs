/*
 * One page of search results, shaped like the photo list response but a separate type.
 */
using System.Collections.Generic;

namespace NorvoFen.BackendRuntime.WebApiAccessor.Models.Helper;

public sealed class UnsplashSearchResponseApiModel
{
    public List<UnsplashPhoto> Photos { get; set; }
    public int TotalPages { get; set; }
    public int Total { get; set; }
}
