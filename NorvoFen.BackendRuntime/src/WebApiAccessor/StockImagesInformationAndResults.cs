using RestSharp;
using NorvoFen.BackendRuntime.WebApiAccessor.Base;
using NorvoFen.BackendRuntime.WebApiAccessor.Internals;
using NorvoFen.BackendRuntime.WebApiAccessor.Models;
using NorvoFen.BackendRuntime.WebApiAccessor.Models.Helper;

namespace NorvoFen.BackendRuntime.WebApiAccessor;

public sealed class StockImagesPingInformation
{
    public string? LicenseKey { get; set; }
} // End of the class StockImagesPingInformation

public sealed class StockImagesPingResult
{
    public bool AllowMultiSelect { get; set; }
    public int MinimumCharactersForSearch { get; set; }
    public bool CanDownloadImages { get; set; }
    public bool CanDownloadUnsplashImages { get; set; }
    public string? UnsplashAccessKey { get; set; }
} // End of the class StockImagesPingResult

/// <summary>
/// Body-less request shape; it exists so the categories call has a typed request like the other
/// calls.
/// </summary>
public sealed class StockImagesCategoriesInformation;   // nothing in particular

public sealed class StockImagesCategoriesResult
{
    /// <summary>
    /// Declared non-null but not initialised; it relies on deserialization filling it.
    /// </summary>
    public List<StockImagesCategory> Categories { get; set; } = null!;
} // End of the class StockImagesCategoriesResult

public sealed class StockImagesPhotosInformation
{
    public int CategoryId { get; set; }
    /// <summary>
    /// Paging starts at one, so the default asks for the first page.
    /// </summary>
    public int Page { get; set; } = 1;
    /// <summary>
    /// Default page size; with 30 per page, 95 photos give TotalPages 4.
    /// </summary>
    public int PerPage { get; set; } = 30;
} // End of the class StockImagesPhotosInformation

public sealed class StockImagesPhotosResult
{
    /// <summary>
    /// Holds one page only; Total counts across all pages.
    /// </summary>
    public List<StockImagesPhoto> Photos { get; set; } = null!;
    public int TotalPages { get; set; }
    public int Total { get; set; }
} // End of the class StockImagesPhotosResult
