// Stand-in for the HttpServer library's module base and session contract: a module answers a request by returning true.
using HttpServer.Sessions;

namespace HttpServer.HttpModules
{
    public abstract class HttpModule
    {
        public abstract bool Process(IHttpRequest request, IHttpResponse response, IHttpSession session);
    }
}

namespace HttpServer.Sessions
{
    public interface IHttpSession
    {
    }
}
