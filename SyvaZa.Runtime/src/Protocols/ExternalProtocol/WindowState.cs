/*
 * Window display states 0 to 3; Normal is zero, the default.
 */
namespace SyvaZa.Runtime.Protocols.ExternalProtocol {
  #region Public Enumerators

  public enum WindowState {
    Normal = 0,
    Hidden = 1,
    Minimized = 2,
    Maximized = 3
  }

  #endregion
}
