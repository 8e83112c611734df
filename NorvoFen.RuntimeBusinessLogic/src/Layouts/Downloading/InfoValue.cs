namespace NorvoFen.RuntimeBusinessLogic.Layouts.Downloading;

/// <summary>
/// Free-form key/value pair that carries extra data in the download messages.
/// </summary>
public sealed class InfoValue
{
  public string Key { get; set; } // @Key string
  public string Value { get; set; } // @Value string
}
