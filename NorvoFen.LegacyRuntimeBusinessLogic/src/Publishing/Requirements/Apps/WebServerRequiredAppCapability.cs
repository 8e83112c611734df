/*
 * Holds one app's PHP needs: extensions, folders to write and a minimum version kept as text.
 */
using System;
using NorvoFen.LegacyRuntimeBusinessLogic.Publishing.Requirements.Php;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Publishing.Requirements.Apps
{
    public sealed class WebServerRequiredAppCapability
    {
        public string AppType { get; set; }
        public string AppName { get; set; }


        public string[] PhpRequiredExtensions { get; internal set; }
        public WebServerPhpWritePermission[] PhpWritePermissions { get; internal set; }
        internal string PhpMinimumVersionRaw { get; set; }

        public Version PhpMinimumVersion
        {
            get
            {
                // An unset minimum becomes 0.0, which every server version meets; a set one is
                // parsed again on each read.
                if (!string.IsNullOrEmpty(PhpMinimumVersionRaw)) return new Version(PhpMinimumVersionRaw);
                return new Version();
            }
        }
    }
}
