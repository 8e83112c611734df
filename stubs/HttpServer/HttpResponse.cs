// Stand-in for the HttpServer library's response: headers are kept until SendHeaders, then the body goes to the HttpListener response.
using System.Collections.Generic;
using System.Net;

namespace HttpServer
{
    public interface IHttpResponse
    {
        string ContentType { get; set; }
        HttpStatusCode Status { get; set; }
        long ContentLength { get; set; }
        void AddHeader(string name, string value);
        void SendHeaders();
        void SendBody(byte[] buffer, int offset, int count);
    }

    internal class HttpResponse : IHttpResponse
    {
        private readonly HttpListenerResponse _response;
        private readonly List<KeyValuePair<string, string>> _headers = new List<KeyValuePair<string, string>>();

        public HttpResponse(HttpListenerResponse response)
        {
            _response = response;
        }

        public string ContentType { get; set; } = "text/html";
        public HttpStatusCode Status { get; set; } = HttpStatusCode.OK;
        public long ContentLength { get; set; }

        public void AddHeader(string name, string value)
        {
            _headers.Add(new KeyValuePair<string, string>(name, value));
        }

        public void SendHeaders()
        {
            _response.StatusCode = (int)Status;
            _response.ContentType = ContentType;
            _response.ContentLength64 = ContentLength;
            foreach (KeyValuePair<string, string> header in _headers)
            {
                _response.Headers[header.Key] = header.Value;
            }
        }

        public void SendBody(byte[] buffer, int offset, int count)
        {
            _response.OutputStream.Write(buffer, offset, count);
        }
    }
}
