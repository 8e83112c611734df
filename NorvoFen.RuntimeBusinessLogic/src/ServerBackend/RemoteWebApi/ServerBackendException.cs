/*
 * Serializable exception for the server backend, with three constructors that pass an optional
 * message and inner exception on to Exception.
 */
using System;

namespace NorvoFen.RuntimeBusinessLogic.ServerBackend.RemoteWebApi
{
    [Serializable]
    public class ServerBackendException : Exception
    {
        public ServerBackendException()
        {
        }

        public ServerBackendException(string message) : base(message)
        {
        }

        public ServerBackendException(string message, Exception inner) : base(message, inner)
        {
        }
    }
}
