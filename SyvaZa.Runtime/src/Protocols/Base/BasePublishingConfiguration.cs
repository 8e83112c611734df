using System.Security;

namespace SyvaZa.Runtime.Protocols.Base
{
    /// <summary>
    /// This is the generic base class of all configurations.
    /// </summary>
    public abstract class BasePublishingConfiguration
    {
        /// <summary>
        /// Whether executing commands is supported or not.
        /// </summary>
        public abstract bool SupportsCommandExecution { get; }
        /// <summary>
        /// Whether sending folders is supported or not.
        /// </summary>
        public abstract bool SupportsSendFolderExecution { get; }
        /// <summary>
        /// Whether file removing is supported or not.
        /// </summary>
        public abstract bool SupportsFileRemovalExecution { get; }
        /// <summary>
        /// Whether folder removing is supported or not.
        /// </summary>
        public abstract bool SupportsFolderRemovalExecution { get; }
        /// <summary>
        /// Whether downloading files or folders is supported or not.
        /// </summary>
        public abstract bool SupportsDownloadingFromServer { get; }

        /// <summary>
        /// The user name.
        /// </summary>
        public string UserName { get; set; }
        /// <summary>
        /// The password.
        /// </summary>
        public string Password { get; set; }
        /// <summary>
        /// The domain name.
        /// </summary>
        public string DomainName { get; set; }
        /// <summary>
        /// For internal use only!
        /// </summary>
        public SecureString SecurePassword
        {
            // A new SecureString is built on every read, so each caller owns the instance it gets
            // and should dispose it. Changes to Password show up on the next read.
            get { return makeSecurePassword(Password); }
        }

        /// <summary>
        /// For internal use only!
        /// </summary>
        private static SecureString makeSecurePassword(string password)
        {
            // Null or empty gives an empty SecureString instead of an exception, so a missing
            // password still yields a usable value.
            if (string.IsNullOrEmpty(password)) return new SecureString();
            // The copied array is not cleared after use, and the plain string stays in Password,
            // so the text is still held in ordinary memory.
            char[] pw = password.ToCharArray();
            var securePassword = new SecureString();
            foreach (char c in pw)
                securePassword.AppendChar(c);
            // The result is left writable; MakeReadOnly is not called.
            return securePassword;
        }
    }
}
