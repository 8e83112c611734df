using Rebex;
using Rebex.IO;
using Rebex.Net;

using SyvaZa.Runtime.Protocols.Base;
using SyvaZa.Runtime.Main;

namespace SyvaZa.Runtime.Protocols.FtpProtocol {
  /// <summary>
  /// Parameterless callback run under guarding of the active/passive mode.
  /// </summary>
  internal delegate void ActivePassiveGuardDelegate();

  /// <summary>
  /// OriginalPassiveMode keeps the configured mode, so CurrentPassiveMode can change during
  /// detection and still be compared or restored.
  /// </summary>
  internal interface IActivePassiveDetectorHolder {
    /// <summary>
    /// Gets original value of the Passive mode identification
    /// </summary>
    PassiveMode OriginalPassiveMode { get; }

    /// <summary>
    /// Gets or sets new value of the Passive mode identification
    /// </summary>
    PassiveMode CurrentPassiveMode { get; set; }

    /// <summary>
    /// Gets the instance of the Ftp client
    /// </summary>
    Ftp Ftp { get; }

    /// <summary>
    /// sends notification to the FTP module about the log
    /// </summary>
    void LogToSink(string message, string area, LoggingLevel level,
      LoggingEventArgs.DirectionType direction);
  }
}
