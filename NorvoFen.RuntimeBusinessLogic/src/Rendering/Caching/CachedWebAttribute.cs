using System.Diagnostics;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Caching;

/// <summary>
/// User-provided attribute for HTML tags as cached for the generator.
/// </summary>
[DebuggerDisplay("{Name} = {Value}, page ID = {PageID}, entail = {Entail}")]
public sealed class CachedWebAttribute : IWebAttribute
{
    /// <summary>
    /// Name and Value may be null.
    /// </summary>
    public string? Name { get; set; }

    public string? Value { get; set; }

    public int PageID { get; set; }

    public bool Entail { get; set; }
}
