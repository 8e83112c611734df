/*
 * The raw and full image URL strings of a photo, empty when the JSON omits them.
 */
using System.Text.Json.Serialization;

namespace NorvoFen.BackendRuntime.WebApiAccessor.Models.Helper;

public sealed record UnsplashUrls
{
    [JsonPropertyName("raw")]
    public string Raw { get; init; } = "";

    [JsonPropertyName("full")]
    public string Full { get; init; } = "";
}
