namespace TordaLor.ClientRuntime
	{
  /// <summary>
  /// Returned by GetSubdomainAvailabilityAsync; true when the subdomain is free for the user.
  /// </summary>
  public class HostingSubdomainAvailabilityResult
    {
    public bool IsSuccess { get; set; }
    }
  }
