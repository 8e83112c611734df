/*
 * Builds display rows from the results of a PHP web server probe, with one row per probed
 * application and a list of pass or fail detail lines under each row. The constructor stores the
 * probe results. Prepare then reads them together with the images supplied in
 * PreparationInformation. For each application it asks isEverthingOK first, and only when that
 * fails does it run the separate version, write permission and extension checks, each of which can
 * add its own error line. Nothing is cached, so every Prepare call rebuilds fresh arrays from the
 * stored probe results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.Publishing.ProducerHosting;
using TordaLor.ClientRuntime;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.Properties;
using NorvoFen.RuntimeBusinessLogic.Publishing;
using NorvoFen.RuntimeBusinessLogic.Publishing.Requirements;
using NorvoFen.RuntimeBusinessLogic.Publishing.Testing;
using NorvoFen.RuntimeBusinessLogic.Webbing.PublishingSettings;
using SyvaZa.Runtime.Main;
using SyvaZa.Runtime.Protocols.Base;
using Ralvenor.VoyagerLibrary.Common.IO;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Publishing.Requirements;

/// <summary>
/// Turns probe results into one result item per application for display.
/// </summary>
public sealed class WebServerAvailableCapabilitiesResultUIFormatter
{
    /// <summary>
    /// One line under an application row, holding an image, optional message text and two free tag
    /// slots.
    /// </summary>
    public sealed class ResultDetailItem
    {
        /// <summary>
        /// True only on the single all-clear line; error lines never set it, so it keeps the bool
        /// default of false.
        /// </summary>
        public bool Success
        {
            get;
            internal init;
        }

        /// <summary>
        /// Copied by reference from PreparationInformation, so every line of the same kind shares
        /// one array.
        /// </summary>
        public byte[]? Image
        {
            get;
            internal init;
        }

        public string? Text
        {
            get;
            internal init;
        }

        /// <summary>
        /// Prepare never sets Tag or Tag2; they are settable so display code can attach its own
        /// objects.
        /// </summary>
        public object? Tag
        {
            get;
            set;
        }

        public object? Tag2
        {
            get;
            set;
        }
    }

    /// <summary>
    /// One row per probed application, named after the app and holding the detail lines built for
    /// it.
    /// </summary>
    public sealed class ResultItem
    {
        public string? Name
        {
            get;
            internal init;
        }

        /// <summary>
        /// The setter is internal because Prepare fills the row first and assigns the finished
        /// array afterwards.
        /// </summary>
        public ResultDetailItem[]? DetailItems
        {
            get;
            internal set;
        }

        public object? Tag
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Set only in the constructor and read by both Prepare and isEverthingOK.
    /// </summary>
    private WebServerAvailableCapabilities _webServerAvailableCapabilities;

    public WebServerAvailableCapabilitiesResultUIFormatter(WebServerAvailableCapabilities webServerAvailableCapabilities)
    {
        _webServerAvailableCapabilities = webServerAvailableCapabilities;
    }

    /// <summary>
    /// Returns null when no server was tested, which is different from an empty array. Each app
    /// gets either one success item or one error item per failed check.
    /// </summary>
    public ResultItem[]? Prepare(PreparationInformation info)
    {
        // Without a tested server, Prepare skips the loop and returns null rather than rows.
        if (_webServerAvailableCapabilities.HasTestedPhpServer)
        {
            List<ResultItem> list = new List<ResultItem>();
            WebServerAvailableAppCapability[]? availableAppCapabilities = _webServerAvailableCapabilities.AvailableAppCapabilities;
            // A null capability list is treated as empty, so the result is then an empty array
            // instead of null.
            foreach (WebServerAvailableAppCapability val in availableAppCapabilities ?? Array.Empty<WebServerAvailableAppCapability>())
            {
                ResultItem resultItem = new ResultItem
                {
                    Name = val.AppName
                };
                List<ResultDetailItem> list2 = new List<ResultDetailItem>();
                // This must agree with the separate checks below. Otherwise an app could get no
                // detail items, and IsSuccessful would still count an empty list as a success.
                if (isEverthingOK(val))
                {
                    list2.Add(new ResultDetailItem
                    {
                        Success = true,
                        Image = info.SmallOkImage
                    });
                }
                else
                {
                    // Version comparison works field by field. For example, server 7.4 against
                    // minimum 8.0 gives 7.4 < 8.0, which adds one error line.
                    if (_webServerAvailableCapabilities.PhpServerVersion < val.RequiredAppCapability.MinimumVersion)
                    {
                        list2.Add(new ResultDetailItem
                        {
                            Image = info.SmallErrorImage,
                            Text = string.Format(Resources.PhpCheckResultFormatter_FormatHtml_Msg01, _webServerAvailableCapabilities.PhpServerVersion, val.RequiredAppCapability.GetMinimumVersionIntelligent())
                        });
                    }
                    // A maximum of 0.0 means no upper limit, so the check is skipped.
                    if (val.RequiredAppCapability.MaximumVersion > new Version() && _webServerAvailableCapabilities.PhpServerVersion > val.RequiredAppCapability.MaximumVersion)
                    {
                        list2.Add(new ResultDetailItem
                        {
                            Image = info.SmallErrorImage,
                            Text = string.Format(Resources.PhpCheckResultFormatter_FormatHtml_Msg01b, _webServerAvailableCapabilities.PhpServerVersion, val.RequiredAppCapability.GetMaximumVersionIntelligent())
                        });
                    }
                    if (val?.HasMissingWritePermissions ?? false)
                    {
                        PhpRequirementsModel requiredAppCapability = val.RequiredAppCapability;
                        // An app that declares no folders gets no permission line even when the
                        // flag is set, matching the folder condition in isEverthingOK.
                        if (((requiredAppCapability != null) ? requiredAppCapability.FolderWritePermissions : null) != null && val.RequiredAppCapability.FolderWritePermissions.Length > 0)
                        {
                            StringBuilder stringBuilder = new StringBuilder();
                            stringBuilder.AppendLine(Resources.PhpCheckResultFormatter_FormatHtml_Msg03);
                            string[] folderWritePermissions = val.RequiredAppCapability.FolderWritePermissions;
                            foreach (string text in folderWritePermissions)
                            {
                                // The result is the same for every folder. Either all folders are
                                // listed or none are.
                                if (!val.HasWritePermission())
                                {
                                    stringBuilder.AppendLine("- " + text);
                                }
                            }
                            // Trim removes the final line break that AppendLine leaves after the
                            // last folder.
                            list2.Add(new ResultDetailItem
                            {
                                Image = info.SmallErrorImage,
                                Text = stringBuilder.ToString().Trim()
                            });
                        }
                    }
                    if (!val.HasAllExtensions())
                    {
                        StringBuilder stringBuilder2 = new StringBuilder();
                        // The label is followed by a space. If none of the listed names turns out
                        // to be missing, Trim strips that trailing space.
                        stringBuilder2.Append(Resources.PhpCheckResultFormatter_FormatHtml_Msg05 + " ");
                        // Counts the listed names so the separators come out as "a, b", with no
                        // leading comma.
                        int num = 0;
                        // For example, with required curl, gd and zip and only curl present, the
                        // text becomes the label followed by "gd, zip".
                        string[] extensions = val.RequiredAppCapability.Extensions ?? Array.Empty<string>();
                        foreach (string text2 in extensions)
                        {
                            if (!val.HasExtension(text2))
                            {
                                if (num > 0)
                                {
                                    stringBuilder2.Append(", ");
                                }
                                stringBuilder2.Append(text2);
                                num++;
                            }
                        }
                        list2.Add(new ResultDetailItem
                        {
                            Image = info.SmallErrorImage,
                            Text = stringBuilder2.ToString().Trim()
                        });
                    }
                }
                // Assigned even when empty, so a row never has a null DetailItems after Prepare.
                resultItem.DetailItems = list2.ToArray();
                list.Add(resultItem);
            }
            return list.ToArray();
        }
        // Callers must tell this null apart from an empty array.
        return null;
    }

    /// <summary>
    /// Missing write permission counts as a failure only when the app actually needs folders; the
    /// version upper bound applies only when it is above 0.0.
    /// </summary>
    private bool isEverthingOK(WebServerAvailableAppCapability capability)
    {
        // All four conditions must hold. For example, server 8.1 with minimum 7.4 and maximum 0.0
        // passes the version checks, because a 0.0 maximum counts as no limit. Missing write
        // permission fails only if FolderWritePermissions has at least one entry; a null list is
        // compared as not greater than 0 and so does not fail.
        if (_webServerAvailableCapabilities.PhpServerVersion >= capability.RequiredAppCapability.MinimumVersion && (capability.RequiredAppCapability.MaximumVersion <= new Version() || _webServerAvailableCapabilities.PhpServerVersion <= capability.RequiredAppCapability.MaximumVersion) && !((capability?.HasMissingWritePermissions ?? false) && capability.RequiredAppCapability?.FolderWritePermissions?.Length > 0) && capability.HasAllExtensions())
        {
            return true;
        }
        return false;
    }
}
