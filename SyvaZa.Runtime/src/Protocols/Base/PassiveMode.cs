namespace SyvaZa.Runtime.Protocols.Base {
  /// <summary>
  /// The passive mode used for establishing data sessions
  /// </summary>
  public enum PassiveMode {
    /// <summary>
    /// Zero is the default, so an unset value means Automatic.
    /// </summary>
    Automatic = 0,
    Active = 1,
    Passive = 2
  }
}
