/*
 * Flags where None is bit 1 rather than 0, so it can be combined; All is 7, and Json.NET writes
 * member names.
 */
using Newtonsoft.Json;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Configuration;

[Flags]
[JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
public enum LayoutElementVisibility
{
    None = 1,
    Simple = 2,
    Full = 4,
    All = (None | Simple | Full),
}
