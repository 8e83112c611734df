/*
 * Collects the requirements of every app to be published and derives combined views from them:
 * backup folders, the highest minimum PHP version, all write folders and the set of extension
 * names. Each combined property is rebuilt from the collection on every read, so it reflects apps
 * added after construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorvoFen.LegacyRuntimeBusinessLogic.Publishing.Requirements.Apps;
using NorvoFen.LegacyRuntimeBusinessLogic.Publishing.Requirements.Php;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Publishing.Requirements.Testing
{
    public sealed class WebServerRequiredCapabilities
    { 
        public WebServerRequiredCapabilities()
        {
            AppCapabilities = new WebServerRequiredAppCapabilityCollection();
        }

        public WebServerRequiredAppCapabilityCollection AppCapabilities { get; private set; }

        public WebServerBackupLocation[] BackupLocations          
        {
            get
            {
                // One backup location per write folder per app, as fresh objects; a folder named
                // by two apps appears twice.
                List<WebServerBackupLocation> list = new List<WebServerBackupLocation>();
                foreach (WebServerRequiredAppCapability appCap in AppCapabilities)
                {
                    WebServerPhpWritePermission[] writePerms = appCap.PhpWritePermissions;
                    if (writePerms != null)
                    {
                        list.AddRange(
                                from w in writePerms select new WebServerBackupLocation() { Folder = w.Folder }
                                );
                    }
                }

                return list.ToArray();
            }
        }

        public Version MinimumPhpVersion {
            get
            {
                // With no apps the result is 0.0.
                if (AppCapabilities == null || AppCapabilities.Count <= 0) return new Version();
                Version ver = new Version();
                foreach (WebServerRequiredAppCapability appCap in AppCapabilities)
                {
                    // Keeps the highest minimum; e.g. 5.2 and 5.4.0 give 5.4.0, and 5.4.0 also
                    // beats 5.4 because an undefined build part ranks lower.
                    if (appCap.PhpMinimumVersion > ver) ver = appCap.PhpMinimumVersion;
                }

                return ver;
            }
        }

        public WebServerPhpWritePermission[] PhpWritePermissions
        {
            get
            {
                var list = new List<WebServerPhpWritePermission>();
                foreach (var app in AppCapabilities)
                {
                    if (app.PhpWritePermissions != null)
                    {
                        // Permission objects are shared with the apps, not copied, and duplicates
                        // are kept.
                        list.AddRange(app.PhpWritePermissions);
                    }
                }

                return list.ToArray();
            }
        }

        public string[] PhpRequiredExtensions {
            get
            {
                var list = new HashSet<string>();
                foreach (var app in this.AppCapabilities)
                {
                    if (app.PhpRequiredExtensions != null)
                    {
                        // dupliacte ok, dupliacte will added auto only 1x
                        foreach (string s in app.PhpRequiredExtensions)
                        {
                            // Lowercasing folds names that differ only in case, so GD and gd give
                            // one gd; HashSet defines no order for the resulting array.
                            list.Add(s.ToLowerInvariant());
                        }
                    }
                }
                
                return list.ToArray();
            }
        }
    }
}
