/*
 * Proxy kinds, each tagged with a LocalizableDescription key that names a string in Resources;
 * None is zero, the default value.
 */
using SyvaZa.Runtime.Helper;
using SyvaZa.Runtime.Properties;

namespace SyvaZa.Runtime.Proxy {
  #region Public Enumerators

  public enum ProxyType {
    [LocalizableDescription("Str_ProxyType_None", typeof(Resources))]
    None = 0,

    [LocalizableDescription("Str_ProxyType_Socks4", typeof(Resources))]
    Socks4 = 1,

    [LocalizableDescription("Str_ProxyType_Socks5", typeof(Resources))]
    Socks5 = 2,
    
    [LocalizableDescription("Str_ProxyType_Http", typeof(Resources))]
    Http = 3,

    /// <summary>
    /// Socks4A takes 4, after Http, instead of sitting beside the other SOCKS values.
    /// </summary>
    [LocalizableDescription("Str_ProxyType_Socks4A", typeof(Resources))]
    Socks4A = 4
  }

  #endregion
}
