/*
 * Exception for upgrade failures that also records the stage reached. It offers the usual
 * constructors plus the protected serialization constructor used by [Serializable] exceptions.
 */
using System;
using System.Runtime.Serialization;






namespace NorvoFen.RuntimeBusinessLogic.Upgrading.Core
{
  [System.Serializable]
  public class UpgradeException : Exception
  {
    protected UpgradeException(
      System.Runtime.Serialization.SerializationInfo info,
      System.Runtime.Serialization.StreamingContext context) :
      base(info, context)
    { }

    /// <summary>
    /// Stays at Unknown (0) unless a caller sets it after construction.
    /// </summary>
    public UpgradeException.UpgradeStage Stage { get; set; }

    public UpgradeException(string message, Exception inner) : base(message, inner) { }
    public UpgradeException(string message) : base(message) { }
    public UpgradeException()
      : base()
    {
    }

    public enum UpgradeStage
    {
      Unknown = 0,
      Upgrading = 1,
      Validating = 2,
      PreparingOutput = 3
    }
  }
}
