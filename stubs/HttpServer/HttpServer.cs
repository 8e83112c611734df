// Stand-in for the embedded HttpServer library (not served): a server on System.Net.HttpListener that hands each request to its modules in order.
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using HttpServer.HttpModules;

namespace HttpServer
{
    public class HttpServer
    {
        private readonly ILogWriter _logWriter;
        private readonly List<HttpModule> _modules = new List<HttpModule>();
        private HttpListener _listener;

        public HttpServer(ILogWriter logWriter)
        {
            _logWriter = logWriter;
        }

        public void Add(HttpModule module)
        {
            _modules.Add(module);
        }

        public void Start(IPAddress address, int port)
        {
            _listener = new HttpListener();
            _listener.Prefixes.Add($"http://{(address.Equals(IPAddress.Any) ? "+" : address.ToString())}:{port}/");
            if (IPAddress.IsLoopback(address))
            {
                // Callers may name the loopback address "localhost" (017's WebServer does).
                _listener.Prefixes.Add($"http://localhost:{port}/");
            }
            _listener.Start();
            _logWriter?.Write(this, LogPrio.Info, $"Listening on {address}:{port}.");
            new Thread(() => listen(_listener)) { IsBackground = true, Name = "HttpServer" }.Start();
        }

        public void Stop()
        {
            HttpListener listener = _listener;
            _listener = null;
            listener?.Close();
        }

        private void listen(HttpListener listener)
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return; // stopped
                }
                ThreadPool.QueueUserWorkItem(_ => process(context));
            }
        }

        private void process(HttpListenerContext context)
        {
            var request = new HttpRequest(context.Request);
            var response = new HttpResponse(context.Response);
            try
            {
                bool handled = false;
                foreach (HttpModule module in _modules)
                {
                    if (module.Process(request, response, null))
                    {
                        handled = true;
                        break;
                    }
                }
                if (!handled)
                {
                    response.Status = HttpStatusCode.NotFound;
                    response.SendHeaders();
                }
            }
            catch (Exception x)
            {
                _logWriter?.Write(this, LogPrio.Error, x.ToString());
                try { context.Response.StatusCode = 500; } catch (Exception) { }
            }
            finally
            {
                try { context.Response.Close(); } catch (Exception) { }
            }
        }
    }
}
