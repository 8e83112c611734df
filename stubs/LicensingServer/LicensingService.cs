// Stand-in for the vendor's licensing web service (SOAP 1.1 over HTTP on 127.0.0.1): refuses every
// activation and deactivation with a SOAP fault that carries "ErrorCode:[Unknown]".
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security;
using System.Text;
using System.Threading;

namespace LicensingServer
{
    public sealed class LicensingService : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();

        /// <summary>
        /// Listens on 127.0.0.1 at the given port, or at a free one when it is 0.
        /// </summary>
        public LicensingService(int port)
        {
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }

            ServiceUrl = "http://127.0.0.1:" + port + "/WebServices/LicensingAndActivationService.asmx";
            _listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            _listener.Start();
            new Thread(serve) { IsBackground = true }.Start();
        }

        public string ServiceUrl { get; }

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

                refuse(context);
            }
        }

        private static void refuse(HttpListenerContext context)
        {
            using (var reader = new StreamReader(context.Request.InputStream))
            {
                reader.ReadToEnd();
            }

            // SOAPAction is "<namespace>/<operation>", in quotes.
            var action = (context.Request.Headers["SOAPAction"] ?? string.Empty).Trim('"');
            var operation = action.Substring(action.LastIndexOf('/') + 1);
            var message = operation + " refused: this licensing server accepts no license. ErrorCode:[Unknown]";

            var body = Encoding.UTF8.GetBytes(
                "<?xml version=\"1.0\" encoding=\"utf-8\"?>" +
                "<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body><soap:Fault>" +
                "<faultcode>soap:Server</faultcode><faultstring>" + SecurityElement.Escape(message) + "</faultstring><detail />" +
                "</soap:Fault></soap:Body></soap:Envelope>");

            context.Response.StatusCode = 500;
            context.Response.ContentType = "text/xml; charset=utf-8";
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }

        public void Dispose()
        {
            _listener.Close();
        }
    }
}
