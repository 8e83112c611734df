/*
 * Looks up the public root URL of a project published through producer hosting and saves it as the
 * project's WWW address. FetchSynchronously requires a loaded project whose primary publishing
 * server uses that protocol. It asks the hosting client engine for server information and stores
 * the URL only when it is non-empty and differs from the saved value. FetchAsynchronously runs the
 * same work on the host's thread pool and discards the result. The engine manager is either passed
 * in or built per call with a do-nothing environment that routes log and progress text to the
 * application log.
 */
using System;
using NorvoFen.CommonInterfaces;
using NorvoFen.LegacyRuntimeBase;
using NorvoFen.LegacyRuntimeBase.AppHost;
using NorvoFen.LegacyRuntimeBase.Logging;
using NorvoFen.LegacyRuntimeBase.ThreadPooling;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PublishingSettings;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering;
using Ralvenor.VoyagerLibrary.Logging;
using TordaLor.ClientRuntime;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Publishing
{
    public class ProducerHostingServerInformationFetcher
    {
        private readonly IRuntimeBusinessLogicHost _host;
        private readonly PublishEngineManager _pem;
        private readonly WebProject _project;

        public ProducerHostingServerInformationFetcher(IRuntimeBusinessLogicHost host, WebProject project)
        {
            // With no manager given, doFetchSynchronously builds a new one on each call.
            _pem = null;
            _host = host;
            _project = project;
        }

        public ProducerHostingServerInformationFetcher(IRuntimeBusinessLogicHost host, PublishEngineManager pem,
                                                       WebProject project)
        {
            _host = host;
            _pem = pem;
            _project = project;
        }

        
        public void FetchAsynchronously()
        {
            // The returned URL is dropped; the only effect is the possible settings update.
            _host.ThreadPoolManager.QueueWorkItem(param0 => FetchSynchronously());
        }

        public string FetchSynchronously()
        {
            // Returns null without fetching when the project is missing or not loaded, has no
            // primary server, or uses another protocol.
            if (_project != null && _project.IsLoaded)
            {
                var srv = _project.SettingsPublishing.PrimaryPublishingServer;
                if (srv != null)
                {
                    if (srv.WebPublishingProtocol == WebPublishingProtocolType.ProducerHosting)
                    {
                        // Reloaded first so the comparison below uses the stored address, not an
                        // edited copy held in memory.
                        _project.SettingsGeneral.Load();
                        var url = doFetchSynchronously();
                        // A null or empty URL leaves the settings untouched but is still returned
                        // to the caller.
                        if (!string.IsNullOrEmpty(url))
                        {
                            // The comparison ignores case, so a stored address that differs only
                            // in letter case counts as equal and is not rewritten. An empty stored
                            // address is replaced by any non-empty URL.
                            if (string.IsNullOrEmpty(_project.SettingsGeneral.WwwAddress) ||
                                string.Compare(_project.SettingsGeneral.WwwAddress, url,
                                               StringComparison.OrdinalIgnoreCase) != 0)
                            {
                                // Loaded again just before the change so that Store writes the
                                // freshest copy of the other general settings.
                                _project.SettingsGeneral.Load();
                                _project.SettingsGeneral.WwwAddress = url;
                                _project.SettingsGeneral.Store();
                            }
                        }
                        return url;
                    }
                }
            }
            return null;
        }

        private string doFetchSynchronously()
        {
            var env = new DummyPublishEnvironment();
            var pem = _pem ?? new PublishEngineManager(_host, _project, env, env);
            // The cast runs outside the try block, so an engine of another type throws to the
            // caller instead of being logged.
            var pub = (HostingClientEngine) pem.GetPublishingEngineImplementation();
            try
            {
                // Any failure here is logged as a warning and turns into null, which
                // FetchSynchronously treats as no URL.
                var serverInformation = pub.GetServerInformation();
                return serverInformation.PublicRootUrl;
            } catch (Exception exc)
            {
                LogCentral.Current.LogWarn("Ignoring exception during producer hosting URL fetching.", exc);
            }
            return null;
        }

        /// <summary>
        /// Serves as both the render GUI and the publish event sink for an engine manager built
        /// without a real UI. Log calls ignore the level and go to info, error or warning; progress
        /// text goes to info; events, page counts, auto-break, file writing and stop checks do
        /// nothing.
        /// </summary>
        private class DummyPublishEnvironment : IRenderGui, IPublishEvents
        {

            public void OnPublishing(PublishingEventArgs args)
            {
            }

            public void OnPublished(PublishedEventArgs args)
            {
            }

            public void Log(string text)
            {
                LogCentral.Current.LogInfo(text);
            }

            public void LogError(string text)
            {
                LogCentral.Current.LogError(text);
            }

            public void LogWarning(string text)
            {
                LogCentral.Current.LogWarn(text);
            }

            public void Log(LogLevel level, string text)
            {
                LogCentral.Current.LogInfo(text);
            }

            public void LogError(LogLevel level, string text)
            {
                LogCentral.Current.LogError(text);
            }

            public void LogWarning(LogLevel level, string text)
            {
                LogCentral.Current.LogWarn(text);
            }

            public void WriteLogToFile()
            {
            }

            public string GetPrevLogMessage(LogLevel level) => null;

            public bool AutoBreak
            {
                set { }
            }

            /// <summary>
            /// Never signals a stop, so the engine can only be stopped by its own failures.
            /// </summary>
            public void CheckAsyncStopProcessing()
            {
            }

            public void SetProgressText(string text)
            {
                LogCentral.Current.LogInfo(text);
            }

            public void SetCompleteProgressText(string text)
            {
                LogCentral.Current.LogInfo(text);
            }

            public IProgressLogTargetUser User { get; set; }


            public int PageCount
            {
                set { }
            }

            public void IncPage()
            {
            }
        }
    }
}
