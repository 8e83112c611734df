/*
 * Carries the server's public root URL returned by the server-information calls.
 */
namespace TordaLor.ClientRuntime
	{
  public class HostingServerInformation
    {
    public string PublicRootUrl { get; set; }
    }
  }
