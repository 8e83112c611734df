/*
 * Holds the photo's download_location link, which is empty when the JSON omits it.
 */
using System.Text.Json.Serialization;

namespace NorvoFen.BackendRuntime.WebApiAccessor.Models.Helper;

public sealed record UnsplashPhotoLinks
{
    [JsonPropertyName("download_location")]
    public string DownloadLocation { get; init; } = "";
}
