/*
 * One page of photos with the total page and item counts; Photos stays null until it is set.
 */
using System.Collections.Generic;

namespace NorvoFen.BackendRuntime.WebApiAccessor.Models.Helper;

public sealed class UnsplashPhotosResponseApiModel
{
    public List<UnsplashPhoto> Photos { get; set; }
    public int TotalPages { get; set; }
    public int Total { get; set; }
}
