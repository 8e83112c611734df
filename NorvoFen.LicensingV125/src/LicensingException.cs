using System;

namespace NorvoFen.LicensingV125
{
  /// <summary>
  /// Thrown when a feature is used beyond the current license, e.g. one project folder too many.
  /// </summary>
  public class LicensingException : Exception
  {
    public enum LicensingExceptionTypes
    {
      LicenseLimitExceeded
    }

    public LicensingException(LicensingExceptionTypes exceptionType, LicensingExceptionArgs args)
      : base(string.Format("License limit exceeded: {0} ({1} of {2}).", args.FeatureTypeUIName, args.CurrentCount, args.LicenseLimitCount))
    {
      ExceptionType = exceptionType;
      Args = args;
    }

    public LicensingExceptionTypes ExceptionType { get; private set; }

    public LicensingExceptionArgs Args { get; private set; }
  }
}
