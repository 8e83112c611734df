/*
 * Judges one required app against the PHP findings held by a shared WebServerAvailableCapabilities
 * owner. It keeps no measurements of its own: every check reads the owner's current version,
 * extension list and can-write flag. So results change whenever the owner is loaded or copied
 * into. GetFulfillsPhpRequirements gives the strict overall verdict, while the finer members let a
 * report say which need failed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Publishing.Requirements.Php;
using NorvoFen.LegacyRuntimeBusinessLogic.Publishing.Requirements.Testing;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Publishing.Requirements.Apps
{
    public sealed class WebServerAvailableAppCapability
    {
        private readonly WebServerAvailableCapabilities _owner;
        public WebServerAvailableAppCapability(string appType, string appName, WebServerAvailableCapabilities owner, WebServerRequiredAppCapability requiredAppCapability)
        {
            AppType = appType;
            AppName = appName;
            _owner = owner;
            RequiredAppCapability = requiredAppCapability;
        }

        public string AppType { get; private set; }
        public string AppName { get; private set; }


        public string[] MissingExtensions
        {
            get
            {
                // Required names left after removing those the owner reports, matched exactly as
                // written; e.g. required {gd, curl} against owned {gd} gives [curl].
                var missing = new HashSet<string>(RequiredAppCapability.PhpRequiredExtensions);
                var hasExts = new HashSet<string>(_owner.PhpExtensions);
                missing.ExceptWith(hasExts);

                return missing.ToArray();
            }
        }

        public bool HasMissingWritePermissions
        {
            // True only when the app lists at least one folder to write and PHP can't write; with
            // no listed folders a missing flag doesn't count.
            get { return RequiredAppCapability.PhpWritePermissions != null && RequiredAppCapability.PhpWritePermissions.Length > 0 && (!_owner.HasFileSystemWritePermissionsFromWithinPhp); }
        }

        public bool HasTooOldPhpVersion
        {
            // A version such as 5.4 has an undefined build part, which System.Version ranks below
            // 0, so 5.4 counts as older than a minimum of 5.4.0.
            get { return _owner.PhpServerVersion < RequiredAppCapability.PhpMinimumVersion; }
        }


        public WebServerRequiredAppCapability RequiredAppCapability { get; private set; }

        public bool GetFulfillsPhpRequirements(IRuntimeBusinessLogicHost host)
        {
            WebServerRequiredAppCapability reqs = this.RequiredAppCapability;
            // Checks stop at the first failure; unlike HasMissingWritePermissions, write access is
            // required here even when the app lists no folders.
            if (!_owner.HasTestedPhpServer) return false;
            if (!_owner.HasPhpInstalled) return false;
            if (_owner.PhpServerVersion < reqs.PhpMinimumVersion) return false;
            if (!_owner.HasFileSystemWritePermissionsFromWithinPhp) return false;
            if (!HasAllExtensions(host)) return false;

            return true;
        }

        public bool HasAllExtensions(IRuntimeBusinessLogicHost host)
        {
            WebServerRequiredAppCapability reqs = RequiredAppCapability;

            if (reqs.PhpRequiredExtensions == null) return true;
            if (reqs.PhpRequiredExtensions.Length == 0) return true;

            foreach (string reqExt in reqs.PhpRequiredExtensions)
            {
                if (!HasExtension(reqExt)) return false;
            }

            return true;
        }

        internal bool HasExtension(string extension)
        {
            if (_owner.PhpExtensions == null) return false;
            if (_owner.PhpExtensions.Length == 0) return false;

            foreach (string s in _owner.PhpExtensions)
            {
                // Matching ignores case, so a required gd is met by a reported GD.
                if (string.Compare(s, extension, StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    return true;
                }
            }

            return false;
        }

        public bool HasWritePermission(WebServerPhpWritePermission permission)
        {
            // Succeeds only if the owner grants every folder the app requires; the owner answers
            // each from its single can-write flag.
            foreach (WebServerPhpWritePermission reqPerm in RequiredAppCapability.PhpWritePermissions)
            {
                if (!_owner.HasWritePermission(reqPerm)) return false;
            }

            return true;
        }
    }
}
