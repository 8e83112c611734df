using System;
using SyvaZa.Runtime.Proxy;

namespace SyvaZa.Runtime.Protocols.Base
{
    /// <summary>
    /// The settings that FTP, SFTP and SCP share: the server, the transfer options and the proxy.
    /// </summary>
    public abstract class BaseFtpConfiguration : BasePublishingConfiguration
    {
        public string ServerName { get; set; }
        public int Port { get; set; }
        public PassiveMode PassiveMode { get; set; }
        /// <summary>
        /// In kilobytes per second; zero or less means unlimited.
        /// </summary>
        public int MaxUploadSpeed { get; set; }
        public bool UseCompression { get; set; }
        public PublishingProxy Proxy { get; set; }

        /// <summary>
        /// Raised when the engine has switched <see cref="PassiveMode"/> to the mode that works.
        /// </summary>
        public event EventHandler PassiveModeChanged;

        public void NotifyPassiveModeChanged()
        {
            var handler = PassiveModeChanged;
            if (handler != null) handler(this, EventArgs.Empty);
        }
    }
}
