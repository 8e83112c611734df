// Starts the hosting upload web service stand-in: HostingServer.exe <storage folder> [port].
using System;
using System.Threading;

namespace HostingServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            using (var service = new HostingService(args[0], args.Length > 1 ? int.Parse(args[1]) : 0))
            {
                Console.WriteLine(service.ServiceUri);
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
