/*
 * Values count up from Verbose = 0, so Off is 4.
 */
namespace SyvaZa.Runtime.Main {
  #region Public Enumerators

  public enum LoggingLevel {
    Verbose = 0,
    Debug,
    Info,
    Error,
    Off,
  }

  #endregion
}
