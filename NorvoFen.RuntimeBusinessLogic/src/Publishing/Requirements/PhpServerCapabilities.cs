using System;
using System.Linq;

using ZetaLongPaths;

using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using System.Collections.Generic;

namespace NorvoFen.RuntimeBusinessLogic.Publishing.Requirements
{
    /// <summary>
    /// This component tries to find out what the PHP server is really able to do.
    /// However... the verification of its abilities often require file manimpulations on the server. Those manipulations *may* fail. If they do, it is also possible
    /// it will never be able to fulfill the requirements.
    /// </summary>
    public sealed class PhpServerCapabilities
    {
        /// <summary>
        /// A PHP server that was not tested cannot be assumed to be available online... or it has just been established, that it is not.
        /// </summary>
        public bool HasTestedPhpServer { get; internal set; }

        /// <summary>
        /// True for any non-empty version string, even one that NumericPhpServerVersion cannot
        /// parse.
        /// </summary>
        public bool HasPhpInstalled { get { return !string.IsNullOrEmpty(PhpServerVersion); } }


        /// <summary>
        /// Keeps the leading digits of each dot-separated part. For example, "5.4.45-0" becomes
        /// 5.4.45. Returns 0.0 when fewer than two numeric parts remain.
        /// </summary>
        public Version NumericPhpServerVersion
        {
            get
            {
                if (string.IsNullOrEmpty(PhpServerVersion) || PhpServerVersion.Split('.').Length < 2)
                    return new Version();

                // Parts are skipped, not cut off at the first bad one, so "5.x.3" becomes 5.3.
                List<string> parts = new List<string>();
                foreach (string part in PhpServerVersion.Split('.'))
                {
                    int i;
                    if (int.TryParse(new string(part.TakeWhile(char.IsDigit).ToArray()), out i))
                        parts.Add(i.ToString());
                }
                if (parts.Count < 2)
                    return new Version();

                Version v;
                // Version.TryParse also rejects more than four parts or negative values. Both
                // cases end in 0.0.
                if (!Version.TryParse(string.Join(".", parts.ToArray()), out v))
                    return new Version();
                return v;
            }
        }
        
        /// <summary>
        ///   Like "5.2.0" for example... should not be null if <see cref="HasPhpInstalled"/> is true. 
        /// </summary>
        public string PhpServerVersion { get; internal set; }

        /// <summary>
        /// All the extensions installed on the PHP server. For example "JSON", "XML", "SPL",...
        /// Should be null only if <see cref="HasTestedPhpServer"/> is false.
        /// </summary>
        public string[] PhpExtensions { get; internal set; }

        /// <summary>  
        /// Returns true when our php script could successfully create a file on the PHP server.
        /// Uploading a file via FTP is often possible while PHP may still fail creating files due to its configuration.
        /// </summary>
        public bool HasFileSystemWritePermissionsFromWithinPhp { get; internal set; }

        /// <summary>
        /// All conditions must hold. An untested server always fails, whatever the other properties
        /// say.
        /// </summary>
        public bool GetFulfillsPhpRequirements(WebProject webProject)
        {
            // The requirements are rebuilt from the project on each call, so changes to the
            // project take effect at once.
            PhpRequiredCapabilities required = new PhpRequiredCapabilities(webProject);
            // An unparsable version is 0.0 here, so it only passes when the required minimum is
            // also 0.0.
            return HasTestedPhpServer && HasPhpInstalled && NumericPhpServerVersion >= required.MergedRequirements.MinimumVersion &&
                HasFileSystemWritePermissionsFromWithinPhp && HasAllExtensions(webProject);
        }

        public bool HasAllExtensions(WebProject webProject)
        {
            PhpRequiredCapabilities required = new PhpRequiredCapabilities(webProject);

            // When the project asks for no extensions, any server passes, even one with no
            // extension list.
            return required.MergedRequirements.Extensions == null || 
                required.MergedRequirements.Extensions.Length == 0 ||
                required.MergedRequirements.Extensions.All(HasExtension);
        }

        internal bool HasExtension(string extension)
        {
            // Extension names are compared without regard to case, so "json" matches "JSON".
            return PhpExtensions != null && PhpExtensions.Length > 0 && PhpExtensions.Any(e => e.EqualsNoCase(extension));
        }

        /// <summary>
        /// Builds capabilities that exactly meet the project's merged requirements: tested, write
        /// access, minimum version and all required extensions.
        /// </summary>
        public static PhpServerCapabilities GetAll(WebProject webProject)
        {
            PhpRequiredCapabilities required = new PhpRequiredCapabilities(webProject);
            return new PhpServerCapabilities
            {
                HasTestedPhpServer = true,
                PhpServerVersion = required.MergedRequirements.MinimumVersion.ToString(),
                PhpExtensions = required.MergedRequirements.Extensions == null ? null : new List<string>(required.MergedRequirements.Extensions).ToArray(),
                HasFileSystemWritePermissionsFromWithinPhp = true,
            };
        }

        /// <summary>
        /// Copies the tested flag, the version and the extension list. The extension array is
        /// copied, not shared.
        /// </summary>
        public void CopyFrom(PhpServerCapabilities other)
        {
            HasTestedPhpServer = other.HasTestedPhpServer;
            
            PhpServerVersion = other.PhpServerVersion;

            PhpExtensions = other.PhpExtensions == null ? null : new List<string>(other.PhpExtensions).ToArray();
        }
    }
}
