// Stand-in for the vendor's licensing web service (SOAP 1.1 over HTTP on 127.0.0.1): refuses every
// activation and deactivation with a SOAP fault that carries "ErrorCode:[Unknown]".
using System;
using System.IO;
using System.Net;
using System.Security;
using System.Text;

using LoopbackHttp;

namespace LicensingServer
{
    public sealed class LicensingService : LoopbackHttpService
    {
        /// <summary>
        /// Listens on 127.0.0.1 at the given port, or at a free one when it is 0.
        /// </summary>
        public LicensingService(int port)
            : base(port)
        {
            ServiceUrl = "http://127.0.0.1:" + Port + "/WebServices/LicensingAndActivationService.asmx";
            Start("http://127.0.0.1:" + Port + "/");
        }

        public string ServiceUrl { get; }

        protected override void Handle(HttpListenerContext context)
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
        }    }
}
