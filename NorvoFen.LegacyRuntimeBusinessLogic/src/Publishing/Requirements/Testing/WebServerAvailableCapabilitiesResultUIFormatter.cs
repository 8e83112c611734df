/*
 * Turns a capability test result into rows for display: one ResultItem per required app, named
 * after it, each with detail entries carrying an image and text. An app that meets its version,
 * write and extension needs gets a single detail with the OK image and no text. Otherwise it gets
 * one error detail per failed need, worded from resource strings. Nothing is produced until the
 * server has been tested. The checks read the shared capabilities object at the moment Prepare
 * runs, so it should be called after the findings are loaded.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Properties;
using NorvoFen.LegacyRuntimeBusinessLogic.Publishing.Requirements.Apps;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Publishing.Requirements.Testing
{
    public sealed class WebServerAvailableCapabilitiesResultUIFormatter
    {
        private readonly IRuntimeBusinessLogicHost _host;
        private readonly WebServerAvailableCapabilities _webServerAvailableCapabilities;
        
        public WebServerAvailableCapabilitiesResultUIFormatter(WebServerAvailableCapabilities webServerAvailableCapabilities, IRuntimeBusinessLogicHost host)
        {
            _webServerAvailableCapabilities = webServerAvailableCapabilities;
            _host = host;
        }

        public ResultItem[] Prepare()
        {
            // Returns null, not an empty array, for an untested server, so callers must tell the
            // two apart.
            if (_webServerAvailableCapabilities.HasTestedPhpServer)
            {
                List<ResultItem> items = new List<ResultItem>();
                WebServerAvailableAppCapability[] arrayOfCapabilities = this._webServerAvailableCapabilities.AvailableAppCapabilities;
                foreach (WebServerAvailableAppCapability versionCapability in arrayOfCapabilities)
                {
                    ResultItem item = new ResultItem() { Name = versionCapability.AppName };
                    List<ResultDetailItem> details = new List<ResultDetailItem>();

                    // Each error block below repeats one test from isEverthingOK, so an app with
                    // several failures gets several details.
                    if (!isEverthingOK(versionCapability))
                    {
                        // A server whose version text is missing or unparsable shows as 0.0 here;
                        // the minimum is shown with two parts, so 5.3.10 displays as 5.3.
                        if (this._webServerAvailableCapabilities.PhpServerVersion < versionCapability.RequiredAppCapability.PhpMinimumVersion)
                        {
                            details.Add(new ResultDetailItem()
                            {
                                    Image = ResourcesHolder.small_error,
                                    Text =
                                        string.Format(Resources.
                                                          PhpCheckResultFormatter_FormatHtml_Msg01,
                                                      this._webServerAvailableCapabilities.
                                                          PhpServerVersion,
                                                      versionCapability.
                                                          RequiredAppCapability.
                                                          PhpMinimumVersion.ToString(2))
                            });
                        }

                        // Reached only when the app lists folders and PHP can't write; each folder
                        // failing the check goes on its own dash line under a heading.
                        if (versionCapability.HasMissingWritePermissions && versionCapability.RequiredAppCapability.PhpWritePermissions != null && versionCapability.RequiredAppCapability.PhpWritePermissions.Length > 0 && versionCapability.HasMissingWritePermissions && versionCapability.RequiredAppCapability.PhpWritePermissions != null)
                        {
                            StringBuilder builder1 = new StringBuilder();
                            builder1.AppendLine(Resources.PhpCheckResultFormatter_FormatHtml_Msg03);

                            foreach (var permission in versionCapability.RequiredAppCapability.PhpWritePermissions)
                            {
                                if (!versionCapability.HasWritePermission(permission))
                                {
                                    builder1.AppendLine(string.Format("- {0}", permission.Folder));
                                }
                            }

                            // Trim drops the line break left by the last AppendLine.
                            details.Add(new ResultDetailItem()
                            {
                                    Image = ResourcesHolder.small_error,
                                    Text = builder1.ToString().Trim()
                            });
                        }

                        // The missing names follow the heading on one line, in the requirement's
                        // order and casing, e.g. the heading then gd, curl.
                        if (!versionCapability.HasAllExtensions(this._host))
                        {
                            StringBuilder builder2 = new StringBuilder();
                            builder2.Append(Resources.PhpCheckResultFormatter_FormatHtml_Msg05 + " ");
                            var k = 0;
                            foreach (string ext in versionCapability.RequiredAppCapability.PhpRequiredExtensions)
                            {
                                if (!versionCapability.HasExtension(ext))
                                {
                                    // k counts the names already written, so commas fall only
                                    // between names.
                                    if (k > 0)
                                    {
                                        builder2.Append(", ");
                                    }
                                    builder2.Append(ext);
                                    k++;
                                }
                            }

                            details.Add(new ResultDetailItem()
                            {
                                    Image = ResourcesHolder.small_error,
                                    Text = builder2.ToString().Trim()
                            });
                        }
                    }
                    else
                    {
                        details.Add(new ResultDetailItem() { Image = ResourcesHolder.small_ok });
                    }

                    item.DetailItems = details.ToArray();
                    items.Add(item);
                    
                }


                return items.ToArray();
            }
            return null;
        }

        /// <summary>
        /// OK requires the version to meet the minimum, no listed folder to lack write access and
        /// every extension to be present. Being tested or installed isn't checked, so an app with
        /// no minimum, folders or extensions passes even with no PHP version.
        /// </summary>
        private bool isEverthingOK(WebServerAvailableAppCapability capability)
        {
            if (_webServerAvailableCapabilities.PhpServerVersion < capability.RequiredAppCapability.PhpMinimumVersion) return false;
            if (capability.HasMissingWritePermissions && capability.RequiredAppCapability.PhpWritePermissions != null && capability.RequiredAppCapability.PhpWritePermissions.Length > 0) return false;
            return capability.HasAllExtensions(this._host);
        }

        /// <summary>
        /// Tag and Tag2 are open for callers; this class fills only Image and Text.
        /// </summary>
        public class ResultDetailItem
        {
            public Image Image { get; internal set; }
            public string Text { get; internal set; }
            public object Tag { get; set; }
            public object Tag2 { get; set; }
        }

        /// <summary>
        /// One row per app; after Prepare, DetailItems holds at least one entry, since every
        /// failing test adds its own detail.
        /// </summary>
        public class ResultItem
        {
            public string Name { get; internal set; }
            public ResultDetailItem[] DetailItems { get; internal set; }
            public object Tag { get; set; }
        }

    }
}
