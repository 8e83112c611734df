namespace TordaLor.ClientRuntime
	{
  /// <summary>
  /// Passed to GetSubdomainAvailabilityAsync: the subdomain to check.
  /// </summary>
  public class HostingSubdomainAvailabilityInformation
    {
    public string DesiredSubdomain { get; set; }
    }
  }
