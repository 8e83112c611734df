/*
 * A ping request with an API key and a Ping string, answered by a Pong string.
 */
namespace NorvoFen.BackendRuntime.WebApiAccessor.Models.Misc;

public sealed class MiscPingRequestApiModel
{
  public string ApiKey { get; set; }
  public string Ping { get; set; }
}

public sealed class MiscPingResponseApiModel
{
  public string Pong { get; set; }
}
