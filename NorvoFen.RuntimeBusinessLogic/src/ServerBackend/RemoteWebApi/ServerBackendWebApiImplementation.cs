/*
 * Delegates for backend calls given a web client and for progress text, plus a one-member fetch
 * source.
 */
using NorvoFen.RuntimeBase.Http;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;

namespace NorvoFen.RuntimeBusinessLogic.ServerBackend.RemoteWebApi;

public delegate void ServerBackendWebApiCalleeDelegate(WebClientEnhanced client);

public enum ServerBackendWebApiCallerFetchSource
{
	LiveWebServer,
}

public delegate void ProgressReporter(bool immediately, string text);
