/*
 * Pairs a local file path with its upload path on the server.
 */
namespace TordaLor.ClientRuntime
  {
  public class HostingClientFilePathInfo
    {
    public string LocalFilePath { get; set; }
    public string RemoteFilePath { get; set; }
    }
  }
