/*
 * Serves HTML strings and local files through an embedded HTTP server and gives callers URLs that
 * point back to it. Initialize chooses a port from configuration or at random, builds the server
 * with a log writer and a request module from overridable factory methods, and starts it;
 * Uninitialize releases the port and stops the server. SetDocumentText and SetLocalFile register
 * content per sender under a numeric key and return URLs below "texts/" and "localfiles/", and
 * AddUrlMap records extra URL-to-file mappings. The internal lookups expose these entries by key
 * or URL, and the static send helpers write the responses. The three entry lists are guarded by
 * _thisLock, and ReservedPorts is static, so it is shared by all instances in the process.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Text;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Common.IO;
using HttpServer;
using HttpServer.HttpModules;
using ZetaLongPaths;
using NorvoFen.RuntimeGui.ExtendedControls;
using NorvoFen.RuntimeGui.ExtendedWebBrowser;
using NorvoFen.RuntimeGui.Properties;
using Ralvenor.VoyagerLibrary.Logging;

namespace NorvoFen.RuntimeGui.ExtendedWebServer
{
   public class WebServer : IExternalWebServer
   {
      /// <summary>
      /// Seeded from a fresh GUID's hash instead of the clock, so processes started at the same
      /// moment make different port guesses.
      /// </summary>
      private static readonly Random Random = new Random(Guid.NewGuid().GetHashCode());
      /// <summary>
      /// Ports handed out in this process, including those whose server has not started listening
      /// yet. Without this list, two instances could pick the same port because the TCP listener
      /// check cannot see it yet.
      /// </summary>
      private static readonly List<int> ReservedPorts = new List<int>();
      private HttpServer.HttpServer _server;
      private readonly List<TextInfo> _texts = new List<TextInfo>();
      private readonly List<LocalFileInfo> _localFiles = new List<LocalFileInfo>();
      private readonly List<UrlMapInfo> _urlMaps = new List<UrlMapInfo>();
      private readonly object _thisLock = new object();
      /// <summary>
      /// One counter serves both texts and local files, so keys are unique across both lists: the
      /// first text gets "1" and a file registered next gets "2".
      /// </summary>
      private int _counter;
      /// <summary>
      /// Holds the host name or IP used in generated URLs once ListenAddress has worked it out.
      /// </summary>
      private string _listenAddress;

      #region public

      public string InstanceName { get; }

      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="instanceName">The instance name.</param>
      public WebServer(string instanceName)
      {
         InstanceName = instanceName;
      }

      internal TextInfo GetTextInfoByKey(string key)
      {
         lock (_thisLock)
         {
            // List.Find returns null when no entry has the key.
            return _texts.Find(info => info.Key == key);
         }
      }

      internal LocalFileInfo GetLocalFileInfoByKey(string key)
      {
         lock (_thisLock)
         {
            return _localFiles.Find(info => info.Key == key);
         }
      }

      internal UrlMapInfo GetUrlMapInfoByAbsoluteUrl(string absoluteUrl)
      {
         lock (_thisLock)
         {
            return _urlMaps.Find(info => info.AbsoluteUrl == absoluteUrl);
         }
      }

      private TextInfo getTextInfoByHash(int hashCode)
      {
         lock (_thisLock)
         {
            return _texts.Find(info => info.SenderHashCode == hashCode);
         }
      }

      private LocalFileInfo getLocalFileInfoByHash(int hashCode)
      {
         lock (_thisLock)
         {
            return _localFiles.Find(info => info.SenderHashCode == hashCode);
         }
      }

      /// <summary>
      /// Sends an existing file with a MIME type taken from its extension. A HEAD request gets the
      /// headers only, with ContentLength 0. An empty or missing path produces the 404 page.
      /// </summary>
      internal void CheckSendFilePath(string instanceName, IHttpRequest request, IHttpResponse response, string filePath, Dictionary<string, string> additionalHeaders = null)
      {
         if (!string.IsNullOrEmpty(filePath) && ZlpIOHelper.FileExists(filePath))
         {
            response.ContentType = MimeHelper.MapFileExtensionToMimeType(ZlpPathHelper.GetExtension(filePath));

            // The handle is opened through the long-path library so paths beyond the classic
            // length limit work, with read sharing so other readers are not blocked. The using
            // block disposes the stream together with the handle.
            using (FileStream fs = new FileStream(
               ZlpIOHelper.CreateFileHandle(filePath, ZetaLongPaths.Native.CreationDisposition.OpenExisting, ZetaLongPaths.Native.FileAccess.GenericRead, ZetaLongPaths.Native.FileShare.Read), FileAccess.Read))
            {
               response.Status = HttpStatusCode.OK;
               // Headers must all be added before SendHeaders is called below; anything added
               // later would not reach the client.
               AddNeverCache(response);
               CheckAddHeaders(response, additionalHeaders);
               if (!string.Equals(request.Method, "HEAD", StringComparison.OrdinalIgnoreCase))
               {
                  Trace.WriteLine("[Web server " + instanceName + "] Sending file '" + filePath + "'.");
                  long length = fs.Length;
                  response.ContentLength = length;
                  response.SendHeaders();
                  // The file is streamed in 8 KB chunks instead of being loaded whole. A
                  // 20,000-byte file is read as 8192, 8192 and 3616 bytes, and the next read
                  // returns 0, which ends the loop.
                  const int maxSize = 8 * 1024;
                  byte[] bytesPart = new byte[maxSize];
                  int lenRead = fs.Read(bytesPart, 0, maxSize);
                  while (lenRead > 0)
                  {
                     response.SendBody(bytesPart, 0, lenRead);
                     lenRead = fs.Read(bytesPart, 0, maxSize);
                  }
                  Trace.WriteLine("[Web server " + instanceName + "] Sent file '" + filePath + "'.");
               }
               else
               {
                  response.ContentLength = 0;
                  response.SendHeaders();
                  Trace.WriteLine("[Web server " + instanceName + "] Not sending.");
               }
            }
         }
         else
         {
            Send404(instanceName, response, filePath);
         }
      }

      #endregion

      #region private & protected

      /// <summary>
      /// _server is cleared before Stop, so a second call does nothing. The port is removed from
      /// ReservedPorts so later instances can use it again.
      /// </summary>
      public virtual void Uninitialize()
      {
         if (_server != null)
         {
            ReservedPorts.Remove(Port);
            var s = _server;
            _server = null;
            s.Stop();
         }
      }

      /// <summary>
      /// Does nothing while a server is already running. The port is reserved by getFreePort before
      /// the server binds to it.
      /// </summary>
      public virtual void Initialize()
      {
         if (_server == null)
         {
            Port = getFreePort();
            _server = new HttpServer.HttpServer(CreateLogWriter());
            _server.Add(CreateModule());

            // The socket binds to the configured listen address, or to loopback when none is set.
            // This is separate from the host name that ListenAddress puts into URLs.
            _server.Start(listenIpAddress, Port);
            Trace.WriteLine("[Web server " + InstanceName + "] Started local web server for URL '" + CoreBaseFullAbsoluteUrl + "'.");
         }
      }

      /// <summary>
      /// Re-read on every access. A configured value that is not a valid IP address makes
      /// IPAddress.Parse throw.
      /// </summary>
      private static IPAddress listenIpAddress => string.IsNullOrEmpty(ConfigurationManager.AppSettings["webserver.listenAddress"])
         ? IPAddress.Loopback
         : IPAddress.Parse(ConfigurationManager.AppSettings["webserver.listenAddress"]);

      protected virtual ILogWriter CreateLogWriter()
      {
         return new MyLogWriter(InstanceName);
      }

      protected virtual HttpModule CreateModule()
      {
         return new MyHttpModule(this);
      }

      public string CoreBaseFullAbsoluteUrl => $"http://{ListenAddress}:{Port}/";

      protected string RealBaseFullAbsoluteUrl => CoreBaseFullAbsoluteUrl + "texts/";

      protected string RealBaseLocalFilesFullAbsoluteUrl => CoreBaseFullAbsoluteUrl + "localfiles/";

      #endregion

      #region protected int Port {{get; private set;}}

      protected int Port { get; private set; }

      #endregion

      #region internal

      /// <summary>
      /// Sends HTML text as UTF-8. A HEAD request, or a response whose status is already
      /// NotModified, gets headers and ContentLength 0 but no body.
      /// </summary>
      internal static void checkSendText(string instanceName, IHttpRequest request, IHttpResponse response, string text, Dictionary<string, string> additionalHeaders = null)
      {
         response.ContentType = "text/html";
         // A conditional request is answered with 200 and the full text, so a browser never keeps
         // a stale copy.
         if (!string.IsNullOrEmpty(request.Headers["if-Modified-Since"]))
         {
            response.Status = HttpStatusCode.OK;
         }

         AddNeverCache(response);
         CheckAddHeaders(response, additionalHeaders);
         if (!string.Equals(request.Method, "HEAD", StringComparison.OrdinalIgnoreCase) && response.Status != HttpStatusCode.NotModified)
         {
            Trace.WriteLine("[Web server " + instanceName + "] Sending text for URL '" + request.Uri.AbsolutePath + "': '" + text + "'.");
            byte[] bytes = GetBytesWithBom(text);
            response.ContentLength = bytes.Length;
            response.SendHeaders();
            response.SendBody(bytes, 0, bytes.Length);
         }
         else
         {
            response.ContentLength = 0;
            response.SendHeaders();
            Trace.WriteLine("[Web server " + instanceName + "] Not sending.");
         }
      }

      #endregion

      #region protected

      /// <summary>
      /// Every text response is encoded here, so ContentLength is always the UTF-8 byte count and
      /// not the character count.
      /// </summary>
      protected static byte[] GetBytesWithBom(string text)
      {
         return Encoding.UTF8.GetBytes(text);
      }

      /// <summary>
      /// Adds headers for never to cache content.
      /// </summary>
      /// <param name="response">The response.</param>
      protected static void AddNeverCache(IHttpResponse response)
      {
          // Together these headers stop caching. Last-modified is set one year ahead, and a new
          // random ETag is used on every response, so no two responses validate as equal.
          response.AddHeader("Last-modified", DateTime.Now.AddYears(1).ToUniversalTime().ToString("r"));
          response.AddHeader("Cache-Control", "no-store, no-cache, must-revalidate, max-age=0, proxy-revalidate, s-maxage=0, post-check=0, pre-check=0");
          response.AddHeader("Pragma", "no-cache");
          response.AddHeader("Expires", "0");
          response.AddHeader("ETag", $"\"{Guid.NewGuid()}\"");
      }

       /// <summary>
       /// Checks that we have additional headers and if so then we add them.
       /// </summary>
       /// <param name="response">The response.</param>
       /// <param name="additionalHeaders">The additional headers.</param>
       public static void CheckAddHeaders(IHttpResponse response, Dictionary<string, string> additionalHeaders)
       {
           // A null dictionary adds nothing. The extra headers are added after the no-cache
           // headers.
           if (additionalHeaders != null)
           {
               foreach (KeyValuePair<string, string> pair in additionalHeaders)
               {
                   response.AddHeader(pair.Key, pair.Value);
               }
           }
       }

      /// <summary>
      /// The prefixes are tried in array order, and each one is removed at most once from the
      /// result of the previous step. For example, with {"/texts/", "x"} the URI "/texts/x5"
      /// becomes "x5" and then "5".
      /// </summary>
      protected internal static string RemoveUriStart(string[] uriStarts, string uri)
      {
         return uriStarts.Aggregate(uri, (current, uriStart) => current.StartsWith(uriStart) ? current.Substring(uriStart.Length) : current);
      }

      protected internal static string CleanUriEnd(string uri)
      {
         // Cuts the query string, so "/texts/3?a=1" becomes "/texts/3"; a URI without '?' is
         // returned unchanged.
         int idx = uri.IndexOf('?');
         return idx >= 0 ? uri.Substring(0, idx) : uri;
      }

      #endregion

      #region Helpers

      protected string ListenAddress
      {
         get
         {
            if (_listenAddress == null)
            {
               string opt = ConfigurationManager.AppSettings["webserver.listenAddress"];
               if (string.IsNullOrEmpty(opt))
               {
                  _listenAddress = "127.0.0.1";
                     string value = ConfigurationManager.AppSettings["htmlEditor.localHost.intelligent"];
                     
                     if (string.IsNullOrEmpty(value) || value.ToLowerInvariant() == "true")
                     {
                        try
                        {
                           // If DNS throws a socket error, the IP address stays in use.
                           IPHostEntry hostEntry = Dns.GetHostEntry("localhost");
                           if (hostEntry.AddressList.Any(address => address.ToString() == "127.0.0.1"))
                           {
                              _listenAddress = "localhost";
                           }
                        }
                        catch (System.Net.Sockets.SocketException)
                        {
                              // Let IP be 127.0.0.1
                        }
                     }
               }
               else
               {
                  _listenAddress = opt;
               }
            }
            return _listenAddress;
         }
      }

      private static int getFreePort()
      {
         // A configured port is offset by the number of ports already reserved, so with listenPort
         // 8080 and two reserved ports the third instance tries 8082. When that port is taken or
         // the setting is not positive, up to ten random ports are tried. The range is 9000 to
         // 14999 because the upper bound of Random.Next is exclusive.
         int option = ConvertHelper.ToInt32(ConfigurationManager.AppSettings["webserver.listenPort"]);
         if (option > 0)
         {
            option += ReservedPorts.Count;
            if (isPortFree(option))
            {
               ReservedPorts.Add(option);

               return option;
            }
         }
         
         for (int i = 0; i < 10; i++)
         {
            int port = Random.Next(9000, 15000);
            if (isPortFree(port))
            {
               ReservedPorts.Add(port);

               return port;
            }
         }
         // Thrown when all ten random attempts found an occupied port.
         throw new Exception(Properties.Resources.NoFreePort);
      }

      private static bool isPortFree(int port)
      {
         // A port counts as taken if this process already reserved it, or if any active TCP
         // listener on any address uses it.
         if (ReservedPorts.Contains(port))
         {
            return false;
         }

         IPGlobalProperties instance = IPGlobalProperties.GetIPGlobalProperties();
         IPEndPoint[] activeTcpListeners = instance.GetActiveTcpListeners();
         return activeTcpListeners.All(information => information.Port != port);
      }
      #endregion

      #region IExternalWebServer Members

      /// <summary>
      /// Zum Löschen aller Zwischenzuordnungen.
      /// </summary>
      public void ClearUrlMap()
      {
         // Removes only the mappings added by AddUrlMap; registered texts and local files remain.
         _urlMaps.Clear();
      }

      /// <summary>
      /// Adds an URL mapping.
      /// </summary>
      /// <param name="localFilePath">The local file path.</param>
      /// <param name="absoluteUrl">The (relative) absolute URL.</param>
      /// <returns>The URL to the shown file.</returns>
      public string AddUrlMap(string localFilePath, string absoluteUrl)
      {
         lock (_thisLock)
         {
            // Duplicate URLs are allowed, but the lookup by URL returns the first one added, so a
            // later mapping for the same URL is only found after ClearUrlMap.
            _urlMaps.Add(new UrlMapInfo { AbsoluteUrl = absoluteUrl, LocalFilePath = localFilePath });
         }
         return ZlpPathHelper.CombineVirtual(CoreBaseFullAbsoluteUrl, absoluteUrl);
      }

      public string SetDocumentText(object sender, string html, Dictionary<string, string> additionalHeaders = null)
      {
         // A sender is identified only by its hash code. A second call from the same sender
         // replaces the HTML and headers of its entry and returns the same URL, for example
         // ".../texts/1" again.
         int hashCode = sender.GetHashCode();
         TextInfo info = getTextInfoByHash(hashCode);
         if (info != null)
         {
             info.Html = html;
             info.AdditionalHeaders = additionalHeaders;
             return RealBaseFullAbsoluteUrl + info.Key;
         }
         lock (_thisLock)
         {
            // The counter is incremented under the lock, so two concurrent registrations never get
            // the same key.
            string key = (++_counter).ToString(CultureInfo.InvariantCulture);
            info = new TextInfo { SenderHashCode = hashCode, Key = key, Html = html, AdditionalHeaders = additionalHeaders};
            _texts.Add(info);
             return RealBaseFullAbsoluteUrl + key;
         }
      }

      public string SetLocalFile(object sender, string localFilePath, Dictionary<string, string> additionalHeaders = null)
      {
         int hashCode = sender.GetHashCode();
         // Works like SetDocumentText, but the entry holds a file path and the URL is below
         // "localfiles/".
         LocalFileInfo info = getLocalFileInfoByHash(hashCode);
         if (info != null)
         {
             info.LocalFilePath = localFilePath;
             info.AdditionalHeaders = additionalHeaders;
            return RealBaseLocalFilesFullAbsoluteUrl + info.Key;
         }
         lock (_thisLock)
         {
            string key = (++_counter).ToString(CultureInfo.InvariantCulture);
            info = new LocalFileInfo { SenderHashCode = hashCode, Key = key, LocalFilePath = localFilePath, AdditionalHeaders = additionalHeaders};
            _localFiles.Add(info);
            return RealBaseLocalFilesFullAbsoluteUrl + key;
         }
      }

      /// <summary>
      /// The interface versions pass no additional headers.
      /// </summary>
      string IExternalWebServer.SetDocumentText(object sender, string html) => SetDocumentText(sender, html);

      string IExternalWebServer.SetDocumentFile(object sender, string localFilePath) => SetLocalFile(sender, localFilePath);

      #endregion
      #region Von der alten WebServer-Klasse genommen und an die jetzige angepasst

      /// <summary>
      /// Sends 404 Message (with prepared text).
      /// </summary>
      /// <param name="response">The response.</param>
      /// <param name="text">The text (prepared).</param>
      /// <param name="additionalHeaders">The additional headers.</param>
      private static void doSend404(IHttpResponse response, string text, Dictionary<string, string> additionalHeaders)
      {
         // Shared by both 404 variants. The body is the prepared HTML page, and caching is
         // disabled like on every other response.
         response.ContentType = "text/html";
         response.Status = HttpStatusCode.NotFound;
         AddNeverCache(response);
         CheckAddHeaders(response, additionalHeaders);
         byte[] bytes = GetBytesWithBom(text);
         response.ContentLength = bytes.Length;
         response.SendHeaders();
         response.SendBody(bytes, 0, bytes.Length);
      }

      /// <summary>
      /// Sends (HTML) text.
      /// </summary>
      /// <param name="response">The response.</param>
      /// <param name="text">The text</param>
      /// <param name="status">The http code.</param>
      /// <param name="additionalHeaders">The additional headers.</param>
      public static void SendText(IHttpResponse response, string text, HttpStatusCode status = HttpStatusCode.OK, System.Collections.Generic.Dictionary<string, string> additionalHeaders = null)
      {
         response.ContentType = "text/html";
         response.Status = status;
         AddNeverCache(response);
         CheckAddHeaders(response, additionalHeaders);
         // A null text is sent as an empty body with ContentLength 0.
         byte[] bytes = GetBytesWithBom(text ?? string.Empty);
         response.ContentLength = bytes.Length;
         response.SendHeaders();
         response.SendBody(bytes, 0, bytes.Length);
      }

      /// <summary>
      /// Sends message 404 (file not found) that a (local) file does not exist.
      /// </summary>
      /// <param name="instanceName">The instance name.</param>
      /// <param name="response">The response.</param>
      /// <param name="filePath">The file path.</param>
      /// <param name="additionalHeaders">The additional headers.</param>
      protected static void Send404(string instanceName, IHttpResponse response, string filePath, Dictionary<string, string> additionalHeaders = null)
      {
         LogCentral.Current.Warn("[Web server " + instanceName + "] Datei '" + filePath + "' nicht gefunden.");
         // The {404Item} placeholder in the resource page is replaced by the missing path, so the
         // page shows which file was requested.
         doSend404(response, Properties.Resources.File404.Replace("{404Item}", filePath), additionalHeaders);
      }

      protected static void SendStatusCode(HttpStatusCode statusCode, string statusDescription, string instanceName, IHttpResponse response, Dictionary<string, string> additionalHeaders = null)
      {
         // The status description is sent as the HTML body under the given status code.
         response.ContentType = "text/html";
         response.Status = statusCode;
         AddNeverCache(response);
         CheckAddHeaders(response, additionalHeaders);
         byte[] bytes = GetBytesWithBom(statusDescription);
         response.ContentLength = bytes.Length;
         response.SendHeaders();
         response.SendBody(bytes, 0, bytes.Length);
      }

      /// <summary>
      /// Sends message 404 (file not found) because the URL cannot be resolved.
      /// </summary>
      /// <param name="instanceName">The instance name.</param>
      /// <param name="response">The response.</param>
      /// <param name="filePath">The file path.</param>
      /// <param name="additionalHeaders">The additional headers.</param>
      protected internal static void Send404UrlNotResolvable(string instanceName, IHttpResponse response, string filePath, Dictionary<string, string> additionalHeaders = null)
      {
         LogCentral.Current.Warn("[Web server " + instanceName + "] Datei '" + filePath + "' nicht gefunden (URL nicht auflösbar).");
         // Uses the URL-specific page template, where {404Item} is replaced by the path that could
         // not be resolved.
         doSend404(response, Properties.Resources.Url404.Replace("{404Item}", filePath), additionalHeaders);
      }
      #endregion
   }
}
