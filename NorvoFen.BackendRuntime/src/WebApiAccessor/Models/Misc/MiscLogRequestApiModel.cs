/*
 * A log request: message text plus a level passed as a plain string.
 */
namespace NorvoFen.BackendRuntime.WebApiAccessor.Models.Misc;

public sealed class MiscLogRequestApiModel
{
  public string Text { get; set; }
  public string Level { get; set; }
}
