/*
 * Maps one Unsplash photo object from its snake_case JSON as an immutable record. Nested records
 * default to new instances and strings default to empty, so a property missing from the JSON stays
 * non-null.
 */
using System.Text.Json.Serialization;

namespace NorvoFen.BackendRuntime.WebApiAccessor.Models.Helper;

public sealed record UnsplashPhoto
{
    [JsonPropertyName("id")]
    public string Id { get; init; } = "";

    /// <summary>
    /// Only these two properties also carry Newtonsoft attributes, so alt_description maps under
    /// either serializer.
    /// </summary>
    [Newtonsoft.Json.JsonProperty("description")]
    [JsonPropertyName("description")]
    public string? Description { get; init; }

    [Newtonsoft.Json.JsonProperty("alt_description")]
    [JsonPropertyName("alt_description")]
    public string? AltDescription { get; init; }

    [JsonPropertyName("urls")]
    public UnsplashUrls Urls { get; init; } = new();

    [JsonPropertyName("links")]
    public UnsplashPhotoLinks Links { get; init; } = new();

    [JsonPropertyName("user")]
    public UnsplashUser User { get; init; } = new();
}
