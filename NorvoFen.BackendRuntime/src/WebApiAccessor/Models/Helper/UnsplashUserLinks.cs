/*
 * Holds the user's html link string, which is empty when the JSON omits it.
 */
using System.Text.Json.Serialization;

namespace NorvoFen.BackendRuntime.WebApiAccessor.Models.Helper;

public sealed record UnsplashUserLinks
{
    [JsonPropertyName("html")]
    public string Html { get; init; } = "";
}
