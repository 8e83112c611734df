// Stand-in for the HttpServer library's request: the HttpListener request seen through IHttpRequest.
using System;
using System.Collections.Specialized;
using System.Net;

namespace HttpServer
{
    public interface IHttpRequest
    {
        Uri Uri { get; }
        NameValueCollection Headers { get; }
        string Method { get; }
    }

    internal class HttpRequest : IHttpRequest
    {
        private readonly HttpListenerRequest _request;

        public HttpRequest(HttpListenerRequest request)
        {
            _request = request;
        }

        public Uri Uri => _request.Url;
        public NameValueCollection Headers => _request.Headers;
        public string Method => _request.HttpMethod;
    }
}
