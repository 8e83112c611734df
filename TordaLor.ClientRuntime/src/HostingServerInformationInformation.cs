namespace TordaLor.ClientRuntime
	{
  /// <summary>
  /// Passed to GetServerInformationAsync; a desired subdomain is claimed for the user when it is free.
  /// </summary>
  public class HostingServerInformationInformation
    {
    public string DesiredSubdomain { get; set; }
    }
  }
