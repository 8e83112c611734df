// A request that the backend stand-in answers with an HTTP error status and a plain text.
using System;

namespace BackendServer
{
    public sealed class RefusedException : Exception
    {
        public RefusedException(int statusCode, string message) : base(message)
        {
            StatusCode = statusCode;
        }

        public int StatusCode { get; }
    }
}
