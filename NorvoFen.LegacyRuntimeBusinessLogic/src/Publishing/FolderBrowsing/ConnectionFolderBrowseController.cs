/*
 * Lists the folders on a publishing server so that one can be chosen, after first running a
 * connection test against that server. Only the FTP protocol is browsed: it opens a publishing
 * engine, reads the child folders of a start path and returns them sorted by name. When the start
 * path is empty, each top-level folder's children are fetched by a further call for that folder's
 * path. Browse catches every exception, logs it, keeps it in FailedError and returns null. Engine
 * log messages pass through onLogging, which also checks the Cancelable that doBrowseFtp stores as
 * the engine's logging user state.
 */
using System;
using System.Linq;
using NorvoFen.CommonInterfaces;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.BackupAndRestore.Backup;
using NorvoFen.LegacyRuntimeBusinessLogic.Publishing.Testing;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PublishingSettings;
using SyvaZa.Runtime.Main;
using SyvaZa.Runtime.Protocols.Base;
using Ralvenor.VoyagerLibrary.Common.IO;
using Ralvenor.VoyagerLibrary.Logging;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Publishing.FolderBrowsing
{
    public sealed class ConnectionFolderBrowseController
    {
        private readonly IRuntimeBusinessLogicHost _host;
        private readonly WebPublishingServer _publishingServer;
        private readonly string _startFolder;
        private readonly IWebRequestAbstractor _webRequestAbstractor;
        private readonly IWwwAddressHolder _wwwAddressHolder;

        public ConnectionFolderBrowseController(IRuntimeBusinessLogicHost host, WebPublishingServer publishingServer, IWwwAddressHolder wwwAddressHolder, string startFolder, IWebRequestAbstractor webRequestAbstractor)
        {
            _host = host;
            _publishingServer = publishingServer;
            _wwwAddressHolder = wwwAddressHolder;
            _startFolder = startFolder;
            _webRequestAbstractor = webRequestAbstractor;
        }

        /// <summary>
        /// Set only in Browse's catch block and never reset, so a value left from an earlier failed
        /// call survives a later success; read it only after Browse returns null.
        /// </summary>
        public Exception FailedError { get; private set; }

        public FolderBrowseResultItem[] Browse(Cancelable cancelable)
        {
            try
            {
                // The test runs before any browsing, so a failed test or a cancellation here goes
                // straight to the catch block and nothing is listed.
                var tcon = new ConnectionTestController(_host, _publishingServer, _wwwAddressHolder, _webRequestAbstractor);
                tcon.Test(cancelable, true, true);

                // Any protocol other than FTP falls out of the switch and returns null without
                // setting FailedError.
                switch (_publishingServer.WebPublishingProtocol)
                {
                    case WebPublishingProtocolType.FTP:
                        return doBrowseFtp(cancelable);
                }
            }
            catch (Exception exc)
            {
                LogCentral.Current.LogError(exc);
                FailedError = exc;
            }
            return null;
        }

        private static void onLogging(object sender, LoggingEventArgs args)
        {
            // Runs before the level filter, so even dropped Debug and Verbose messages give the
            // engine a point at which cancellation can throw.
            CancelHelper.CheckThrowCancel(args.UserState as Cancelable, null);
            if (args.Level == LoggingLevel.Debug || args.Level == LoggingLevel.Verbose)
            {
                return;
            }
            var prefix = string.Empty;
            // The prefix marks the message's direction: [R] from the server, [S] from the client,
            // [I] informative, [O] other, and [?] for any other value.
            switch (args.Direction)
            {
                case LoggingEventArgs.DirectionType.FromServer:
                    prefix = "[R]";
                    break;
                case LoggingEventArgs.DirectionType.FromClient:
                    prefix = "[S]";
                    break;
                case LoggingEventArgs.DirectionType.Informative:
                    prefix = "[I]";
                    break;
                case LoggingEventArgs.DirectionType.Other:
                    prefix = "[O]";
                    break;
                default:
                    prefix = "[?]";
                    break;
            }
            LogCentral.Current.LogInfo(string.Format("{0} {1}", prefix, args.Message));
        }

        private FolderBrowseResultItem[] doBrowseFtp(Cancelable cancelable)
        {
            // A null start folder is treated as empty, which the overload below reads as the
            // server root.
            return doBrowseFtp(cancelable, _startFolder ?? string.Empty);
        }

        private FolderBrowseResultItem[] doBrowseFtp(Cancelable cancelable, string startFolder)
        {
            var factory = new PublishingEngineConfigFactory(_publishingServer, new MinimalPublishingEventSink(cancelable));
            var engine = factory.GetConfiguredPublishingEngine();
            // Set before subscribing so that every Logging event raised carries the cancelable
            // that onLogging checks.
            engine.LoggingUserState = cancelable;
            engine.Logging += onLogging;
            try
            {
                engine.Open(new OpenInformation());

                startFolder = startFolder ?? string.Empty;
                if (!string.IsNullOrEmpty(startFolder))
                {
                    startFolder = startFolder.TrimEnd('/') + "/*";
                }
                // An empty start folder is sent as "/", the root.
                var list = engine.BrowseFolderChildFolders(new BrowseFolderChildFoldersInformation
                                                               {
                                                                   RemoteFolderPath = string.IsNullOrEmpty(startFolder) ? "/" : startFolder
                                                               });
                var result =
                    list.Folders.Select(folder => new FolderBrowseResultItem
                                                      {
                                                          FolderName = folder.FolderName,
                                                          FolderPath = folder.FolderPath,
                                                          HasChildFolders = folder.HasChildFolders
                                                      }).ToArray();

                // Only the root-level call fills ChildItems. Each recursive call builds, opens and
                // disposes its own engine, so a root with N folders opens N+1 engines.
                if (string.IsNullOrEmpty(startFolder) && result.Length > 0)
                {
                    for (int i = 0; i < result.Length; i ++)
                    {
                        // Recursive fetch them all.
                        result[i].ChildItems = doBrowseFtp(cancelable, result[i].FolderPath);
                    }
                }

                var resultList = result.ToList();
                // Sorting runs after the children are filled. The comparison ignores case under
                // the invariant culture, so "alpha" sorts before "Beta".
                resultList.Sort((x,y) => string.Compare(x.FolderName, y.FolderName, StringComparison.InvariantCultureIgnoreCase));
                return resultList.ToArray();
            }
            finally
            {
                // Done in finally so the handler is detached and the engine disposed even when
                // Open or the browse throws.
                engine.Logging -= onLogging;
                engine.Dispose();
            }
        }
    }

    /// <summary>
    /// One browsed folder. The name, path and child flag can be set only within this assembly, and
    /// ChildItems stays null unless the root-level pass fills it.
    /// </summary>
    public sealed class FolderBrowseResultItem
    {
        public string FolderName { get; internal set; }
        public string FolderPath { get; internal set; }
        public bool HasChildFolders { get; internal set; }
        public FolderBrowseResultItem[] ChildItems { get; set; }
    }
}
