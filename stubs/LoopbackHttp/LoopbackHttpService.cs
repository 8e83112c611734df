// Shared by the server stand-ins (each links this file): an HttpListener on 127.0.0.1 that hands every
// request to the stand-in on a pool thread.
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace LoopbackHttp
{
    public abstract class LoopbackHttpService : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();

        /// <summary>
        /// Takes 127.0.0.1 at the given port, or at a free one when it is 0.
        /// </summary>
        protected LoopbackHttpService(int port)
        {
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            Port = port;
        }

        protected int Port { get; }

        /// <summary>
        /// Starts answering the requests below the prefix (a URL that ends in "/").
        /// </summary>
        protected void Start(string prefix)
        {
            _listener.Prefixes.Add(prefix);
            _listener.Start();
            new Thread(serve) { IsBackground = true }.Start();
        }

        protected abstract void Handle(HttpListenerContext context);

        public void Dispose()
        {
            _listener.Close();
        }

        private void serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is InvalidOperationException)
                {
                    return;
                }

                ThreadPool.QueueUserWorkItem(_ => Handle(context));
            }
        }
    }
}
