/*
 * A ping that sends only a license key and gets back multi-select, search-length and download
 * flags plus an access key string.
 */
namespace NorvoFen.BackendRuntime.WebApiAccessor.Models.Helper;

public sealed class StockImagesPingRequestApiModel
{
  public string LicenseKey { get; set; }
}

public sealed class StockImagesPingResponseApiModel
{
  public bool AllowMultiSelect { get; set; }
  public int MinimumCharactersForSearch { get; set; }
  public bool CanDownloadImages { get; set; }
  public bool CanDownloadUnsplashImages { get; set; }
  public string UnsplashAccessKey { get; set; }
}
