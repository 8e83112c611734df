// Part of the Rebex stand-in: the call and close steps that its Ftp and Sftp clients share.
using System;

namespace Rebex.Net
{
    internal static class ClientCall
    {
        /// <summary>
        /// Runs a call; an exception that <paramref name="translate"/> turns into another is thrown as that one.
        /// </summary>
        public static T Run<T>(Func<T> function, Func<Exception, Exception> translate)
        {
            try
            {
                return function();
            }
            catch (Exception x)
            {
                var translated = translate(x);
                if (translated == null) throw;
                throw translated;
            }
        }

        public static void Run(Action action, Func<Exception, Exception> translate)
        {
            Run<object>(() =>
            {
                action();
                return null;
            }, translate);
        }

        public static T Connected<T>(T client) where T : class
        {
            if (client == null) throw new InvalidOperationException("Not logged in.");
            return client;
        }

        public static void Close(IDisposable client, Action disconnect)
        {
            if (client == null) return;
            try
            {
                disconnect();
            }
            finally
            {
                client.Dispose();
            }
        }
    }
}
