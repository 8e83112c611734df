// Starts the backend stand-in: BackendServer.exe <content folder> [port]; prints the API base URL.
using System;
using System.Threading;

namespace BackendServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            using (var service = new BackendService(args[0], args.Length > 1 ? int.Parse(args[1]) : 0))
            {
                Console.WriteLine(service.ApiBaseUrl);
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
