using System;

using Rebex;
using Rebex.Net;

using SyvaZa.Runtime.Main;
using SyvaZa.Runtime.Properties;
using SyvaZa.Runtime.Helper;
using SyvaZa.Runtime.Protocols.Base;

namespace SyvaZa.Runtime.Protocols.FtpProtocol {
  #region Public Enumerators

  /// <summary>
  /// Feature which allows to use secured data transfers over FTP communication.
  /// </summary>
  public enum FtpSecurity {
    /// <summary>
    /// No TLS/SSL security is used.
    /// </summary>
    [LocalizableDescription("SR_FtpSecurity_Unsecure", typeof(Resources))]
    Unsecure = 0,

    /// <summary>
    /// After the TCP connection is established the client performs the TLS handshake sequence.
    /// </summary>
    [LocalizableDescription("SR_FtpSecurity_Implicit", typeof(Resources))]
    Implicit = 1,

    /// <summary>
    /// Sends the AUTH command to request TLS/SSL for the control channel. Only after a successful TLS/SSL negotiation is the user authenticated.
    /// </summary>
    [LocalizableDescription("SR_FtpSecurity_Explicit", typeof(Resources))]
    Explicit = 2,

    /// <summary>
    /// Same as <see cref="Explicit" />.
    /// </summary>
    [LocalizableDescription("SR_FtpSecurity_Explicit", typeof(Resources))]
    Secure = 2
  }

  /// <summary>
  /// Defines TLS cipher suite selection (which may limit cipher strength for better interoperability).
  /// </summary>
  public enum TlsCipherSuite {
    /// <summary>
    /// Selects high encryption strength cipher suites (128 bits or more).
    /// </summary>
    [LocalizableDescription("SR_TlsCipherSuite_SecureOnly", typeof(Resources))]
    Secure = 0,

    /// <summary>
    /// Selects all cipher suites.
    /// </summary>
    [LocalizableDescription("SR_TlsCipherSuite_All", typeof(Resources))]
    All = 1
  }

  /// <summary>
  /// Defines set of TLS versions which are supported for connection.
  /// </summary>
  [Flags]
  public enum TlsVersion {
    /// <summary>
    /// No TLS/SSL encryption.
    /// </summary>
    [LocalizableDescription("SR_TlsVersion_None", typeof(Resources))]
    None = 0,

    /// <summary>
    /// SSL3.0 deprecated protocol is supported.
    /// </summary>
    [LocalizableDescription("SR_TlsVersion_SSL30", typeof(Resources))]
    SSL30 = 1 << 0,

    /// <summary>
    /// TLS1.0 protocol is supported.
    /// </summary>
    [LocalizableDescription("SR_TlsVersion_TLS10", typeof(Resources))]
    TLS10 = 1 << 1,

    /// <summary>
    /// TLS1.1 protocol is supported.
    /// </summary>
    [LocalizableDescription("SR_TlsVersion_TLS11", typeof(Resources))]
    TLS11 = 1 << 2,

    /// <summary>
    /// TLS1.2 protocol is supported (set by the project upgrade).
    /// </summary>
    TLS12 = 1 << 3,

    /// <summary>
    /// Uses all possible TLS versions to initialize the connection, the protocol itself decides about the best between them according to the remote protocol support.
    /// </summary>
    [LocalizableDescription("SR_TlsVersion_Any", typeof(Resources))]
    Any = SSL30 | TLS10 | TLS11
  }

  #endregion
}
