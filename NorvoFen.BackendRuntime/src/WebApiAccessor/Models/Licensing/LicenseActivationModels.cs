/*
 * Shapes for activating and deactivating a license. Both requests carry the same three strings
 * (API key, installation ID and license key) plus Key/Value pairs. Activation returns an
 * ActivationKey, while deactivation returns only pairs.
 */
namespace NorvoFen.BackendRuntime.WebApiAccessor.Models.Licensing;

public sealed class LicenseActivationInfoValueApiModel
{
  public string Key { get; set; }
  public string Value { get; set; }
}

public sealed class LicenseActivationActivateRequestApiModel
{
  public string ApiKey { get; set; }
  public string InstallationId { get; set; }
  public string LicenseKey { get; set; }
  public LicenseActivationInfoValueApiModel[] AdditionalInfos { get; set; }
}

public sealed class LicenseActivationActivateResponseApiModel
{
  public string ActivationKey { get; set; }
  public LicenseActivationInfoValueApiModel[] AdditionalInfos { get; set; }
}

public sealed class LicenseActivationDeactivateRequestApiModel
{
  public string ApiKey { get; set; }
  public string InstallationId { get; set; }
  public string LicenseKey { get; set; }
  public LicenseActivationInfoValueApiModel[] AdditionalInfos { get; set; }
}

public sealed class LicenseActivationDeactivateResponseApiModel
{
  /// <summary>
  /// Deactivation returns no key of its own, so any result data travels in these pairs.
  /// </summary>
  public LicenseActivationInfoValueApiModel[] AdditionalInfos { get; set; }
}
