using System;

namespace NorvoFen.LicensingV125
{
  /// <summary>
  /// Thrown when the licensing server refuses an activation or deactivation, or answers with an
  /// activation code that the license keyer doesn't accept.
  /// </summary>
  public class LicenseActivationFailedException : Exception
  {
    /// <summary>
    /// The server's error code, parsed by name from "ErrorCode:[...]" in its SOAP fault.
    /// </summary>
    public enum LicenseActivationFailedErrorCode
    {
      Unknown
    }

    public LicenseActivationFailedException(LicenseActivationFailedErrorCode errorCode, string message)
      : base(message)
    {
      ErrorCode = errorCode;
    }

    public LicenseActivationFailedErrorCode ErrorCode { get; private set; }
  }
}
