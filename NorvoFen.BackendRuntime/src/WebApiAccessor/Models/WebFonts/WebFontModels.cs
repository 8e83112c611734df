/*
 * Web font shapes: JSON content returned as a string, and a download request naming a URL and a
 * user agent that gets raw bytes back.
 */
namespace NorvoFen.BackendRuntime.WebApiAccessor.Models.WebFonts;

public sealed class WebFontsJsonResponseApiModel
{
  public string Content { get; set; }
}

public sealed class WebFontsDownloadRequestApiModel
{
  public string Url { get; set; }
  public string UserAgent { get; set; }
}

public sealed class WebFontsDownloadResponseApiModel
{
  public byte[] Content { get; set; }
}
