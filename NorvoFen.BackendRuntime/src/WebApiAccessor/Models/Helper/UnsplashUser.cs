/*
 * The photographer's name and links. Links defaults to a new instance, so an omitted links object
 * leaves it non-null.
 */
using System.Text.Json.Serialization;

namespace NorvoFen.BackendRuntime.WebApiAccessor.Models.Helper;

public sealed record UnsplashUser
{
    [JsonPropertyName("name")]
    public string Name { get; init; } = "";

    [JsonPropertyName("links")]
    public UnsplashUserLinks Links { get; init; } = new();
}
