/*
 * Lists the child folders of a remote folder on the publishing server so that a target folder can
 * be picked. BrowseAsync first runs a connection test, then builds a publishing engine only to
 * check whether its configuration is FTP. Only in that case does doBrowseFtpAsync open a second
 * engine, list the folder's children and turn each entry into a FolderBrowseResultItem. The static
 * path helpers keep every path in the form "/a/b", with an empty string meaning none. Failures are
 * caught, logged and kept in FailedError, and the caller gets null.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Ralvenor.VoyagerLibrary.Common.IO;
using Ralvenor.VoyagerLibrary.Logging;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.BackupAndRestore.Backup;
using NorvoFen.RuntimeBusinessLogic.FolderStorages;
using NorvoFen.RuntimeBusinessLogic.Publishing.Testing;
using NorvoFen.RuntimeBusinessLogic.Webbing.PublishingSettings;
using SyvaZa.Runtime.Main;
using SyvaZa.Runtime.Protocols.Base;
using ZetaShortPaths;
using static SyvaZa.Runtime.Main.LoggingEventArgs;

namespace NorvoFen.RuntimeBusinessLogic.Publishing.FolderBrowsing;

/// <summary>
/// Controller for final config connection folder browsing.
/// </summary>
public sealed class ConnectionFolderBrowseController
{
    private readonly IGlobalFolderEnvironment _globalFolderEnvironment;
    private readonly WebPublishingServer _publishingServer;
    private readonly IWwwAddressHolder _wwwAddressHolder;
    private readonly IWebRequestAbstractor _webRequestAbstractor;

    public ConnectionFolderBrowseController(IGlobalFolderEnvironment globalFolderEnvironment, WebPublishingServer publishingServer, IWwwAddressHolder wwwAddressHolder, IWebRequestAbstractor webRequestAbstractor)
    {
        _globalFolderEnvironment = globalFolderEnvironment;
        _publishingServer = publishingServer;
        _wwwAddressHolder = wwwAddressHolder;
        _webRequestAbstractor = webRequestAbstractor;
    }

    /// <summary>
    /// Holds the exception from a failed BrowseAsync; it is only set in the catch there and never
    /// cleared, so it can still show an earlier failure after a later successful call.
    /// </summary>
    public Exception FailedError { get; private set; }

    /// <summary>
    /// Returns null both when the configuration is not FTP and when any step throws; only the
    /// second case sets FailedError.
    /// </summary>
    public async Task<FolderBrowseResultItem[]> BrowseAsync(string startFolder, Cancelable cancelable, bool allowRoot, CancellationToken cancellationToken = default)
    {
        try
        {
            var controller = new ConnectionTestController(_globalFolderEnvironment, _publishingServer, _wwwAddressHolder, _webRequestAbstractor);
            // Any exception from the connection test goes to the catch below, before any folder is
            // listed.
            await controller.TestAsync(cancelable, true, true, cancellationToken).ConfigureAwait(false);

            {
                // This engine is built only to inspect its configuration type; it wraps the
                // current WwwAddress in a SimpleWwwAddressHolder and is disposed in the finally
                // block even after browsing returns.
                var publishingEngineConfigFactory = new PublishingEngineConfigFactory(_publishingServer, new SimpleWwwAddressHolder(_wwwAddressHolder.WwwAddress), new MinimalPublishingEventSink(cancelable));
                var publishingEngine = publishingEngineConfigFactory.GetConfiguredPublishingEngine();

                try
                {
                    // Only FTP configurations are browsed; any other protocol falls through to
                    // return null without setting FailedError.
                    if (publishingEngine?.Configuration is SyvaZa.Runtime.Protocols.FtpProtocol.FtpConfiguration)
                    {
                        return await doBrowseFtpAsync(startFolder, cancelable, allowRoot, cancellationToken).ConfigureAwait(false);
                    }
                }
                finally
                {
                    if (publishingEngine is not null)
                    {
                        await publishingEngine.DisposeAsync();
                    }
                }
            }
        }
        catch (Exception ex)
        {
            LogAndTraceHelper.LogError(ex);
            FailedError = ex;
        }

        return null;
    }

    /// <summary>
    /// Handles engine log messages: it first passes the Cancelable from LoggingUserState to
    /// CancelHelper.CheckThrowCancel, then drops every level except Info and Error.
    /// </summary>
    private static void onLogging(object sender, LoggingEventArgs args)
    {
        CancelHelper.CheckThrowCancel(args.UserState as Cancelable);

        if (args.Level is not (LoggingLevel.Info or LoggingLevel.Error))
        {
            return;
        }

        string sLogMessage;
        // Tags: [S] from the client, [R] from the server, [I] informative, [O] other, [?] for any
        // other value.
        switch (args.Direction)
        {
            case DirectionType.FromClient:
                sLogMessage = "[S]";
                break;

            case DirectionType.FromServer:
                sLogMessage = "[R]";
                break;

            case DirectionType.Informative:
                sLogMessage = "[I]";
                break;

            case DirectionType.Other:
                sLogMessage = "[O]";
                break;

            default:
                sLogMessage = "[?]";
                break;
        }

        // The message goes to the "Publish" log through password protection, and, except for
        // sent commands, also to the general trace.
        LogCentral.Current["Publish"].PasswordProtection().Info("{0} {1}", sLogMessage, args.Message);
        if (args.Direction != DirectionType.FromClient)
        {
            LogAndTraceHelper.LogInfo(sLogMessage + " " + args.Message);
        }
    }

    private Task<FolderBrowseResultItem[]> doBrowseFtpAsync(string startFolder, Cancelable cancelable, bool allowRoot, CancellationToken cancellationToken)
    {
        // The first two parameters are swapped, and a null start folder becomes an empty string
        // before the worker is called.
        return doBrowseFtpAsync(cancelable, startFolder ?? string.Empty, allowRoot, cancellationToken);
    }

    private async Task<FolderBrowseResultItem[]> doBrowseFtpAsync(Cancelable cancelable, string startFolder, bool allowRoot, CancellationToken cancellationToken)
    {
        startFolder = startFolder ?? string.Empty;
        // parentFolderPath is the normalized start folder, e.g. "www/" gives "/www"; it is used
        // for entries that report only a name.
        var parentFolderPath = normalizeRemoteFolderPath(startFolder);
        startFolder = string.IsNullOrEmpty(startFolder) ? "/*" : startFolder.TrimEnd('/') + "/*";

        var publishingEngineConfigFactory = new PublishingEngineConfigFactory(_publishingServer, _wwwAddressHolder, new MinimalPublishingEventSink(cancelable));
        var publishingEngine = publishingEngineConfigFactory.GetConfiguredPublishingEngine();

        try
        {
            // Setting the user state and subscribing before OpenAsync sends the connection's own
            // log messages through onLogging with this Cancelable attached.
            publishingEngine.LoggingUserState = cancelable;
            publishingEngine.Logging += onLogging;
            await publishingEngine.OpenAsync(new OpenInformation(), cancellationToken).ConfigureAwait(false);

            var childFoldersResult = await publishingEngine.BrowseFolderChildFoldersAsync(
                new BrowseFolderChildFoldersInformation
                {
                    RemoteFolderPath = startFolder,
                },
                cancellationToken).ConfigureAwait(false);

            // Entries whose path is still empty after normalization, because both path and name
            // were blank, are dropped.
            var result = childFoldersResult.Folders
                .Select(folder => createFolderBrowseResultItem(folder, parentFolderPath))
                .Where(folder => !string.IsNullOrWhiteSpace(folder.FolderPath))
                .ToList();
            if (string.IsNullOrEmpty(startFolder) && result.Count > 0)
            {
                foreach (var item in result)
                {
                    item.ChildItems = await doBrowseFtpAsync(cancelable, item.FolderPath, false, cancellationToken).ConfigureAwait(false);
                }
            }

            // Case-insensitive sort by name; the check below looks at the first sorted item, so
            // the sort must come first.
            result.Sort((x, y) => x.FolderName.CompareNoCase(y.FolderName));
            var requestedFolderPath = normalizeRemoteFolderPath(startFolder.TrimEnd('*'));
            // The flat list is returned when no root node is allowed or when the first item
            // already is the requested folder; otherwise, e.g. "/www" listing "/www/css" and
            // "/www/img", the children go under one root item named "/www".
            if (!allowRoot || result.Count > 0 && result[0].FolderPath.EqualsNoCase(requestedFolderPath))
            {
                return result.ToArray();
            }
            else
            {
                return [
                    new FolderBrowseResultItem
                {
                    FolderName = requestedFolderPath,
                    FolderPath = requestedFolderPath,
                    HasChildFolders = result.Count > 0,
                    ChildItems = result.ToArray(),
                },];
            }
        }
        finally
        {
            if (publishingEngine is not null)
            {
                await publishingEngine.DisposeAsync();
            }
        }
    }

    /// <summary>
    /// A missing path is built from the parent and the trimmed name; a missing name is taken from
    /// the path's last segment, falling back to the path itself.
    /// </summary>
    private static FolderBrowseResultItem createFolderBrowseResultItem(SingleBrowseFolderChildFoldersResult folder, string parentFolderPath)
    {
        var folderName = folder.FolderName?.Trim() ?? string.Empty;
        var folderPath = normalizeRemoteFolderPath(folder.FolderPath);

        if (string.IsNullOrWhiteSpace(folderPath) && !string.IsNullOrWhiteSpace(folderName))
        {
            folderPath = combineRemoteFolderPath(parentFolderPath, folderName);
        }

        if (string.IsNullOrWhiteSpace(folderName))
        {
            folderName = getLastRemoteFolderName(folderPath);
        }

        return new FolderBrowseResultItem(
            string.IsNullOrWhiteSpace(folderName) ? folderPath : folderName,
            folderPath,
            folder.HasChildFolders);
    }

    /// <summary>
    /// Examples: "/www" and "img" give "/www/img"; an empty or "/" parent gives "/img"; a blank
    /// name returns the normalized parent; a name starting with "/" is taken as an absolute path.
    /// </summary>
    private static string combineRemoteFolderPath(string parentFolderPath, string folderName)
    {
        var trimmedFolderName = folderName.Trim();
        if (string.IsNullOrWhiteSpace(trimmedFolderName))
        {
            return normalizeRemoteFolderPath(parentFolderPath);
        }

        if (trimmedFolderName.StartsWith("/", StringComparison.Ordinal))
        {
            return normalizeRemoteFolderPath(trimmedFolderName);
        }

        trimmedFolderName = trimmedFolderName.Trim('/');
        var normalizedParentFolderPath = normalizeRemoteFolderPath(parentFolderPath);
        if (!string.IsNullOrWhiteSpace(normalizedParentFolderPath) && normalizedParentFolderPath != "/")
        {
            return normalizedParentFolderPath.TrimEnd('/') + "/" + trimmedFolderName;
        }

        return "/" + trimmedFolderName;
    }

    /// <summary>
    /// E.g. "/www/img" gives "img"; the root gives "/" and an empty path gives an empty string.
    /// </summary>
    private static string getLastRemoteFolderName(string folderPath)
    {
        var normalizedFolderPath = normalizeRemoteFolderPath(folderPath);
        if (normalizedFolderPath == "/")
        {
            return "/";
        }

        var pathWithoutSlashes = normalizedFolderPath.Trim('/');
        var separatorIndex = pathWithoutSlashes.LastIndexOf('/');
        if (separatorIndex >= 0)
        {
            return pathWithoutSlashes[(separatorIndex + 1)..];
        }

        return pathWithoutSlashes;
    }

    /// <summary>
    /// E.g. " www/img/ " becomes "/www/img" and "/" stays "/"; null or whitespace gives an empty
    /// string, not "/".
    /// </summary>
    private static string normalizeRemoteFolderPath(string folderPath)
    {
        if (string.IsNullOrWhiteSpace(folderPath))
        {
            return string.Empty;
        }

        return "/" + folderPath.Trim().Trim('/');
    }
}
