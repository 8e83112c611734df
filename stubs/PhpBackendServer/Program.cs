// Starts the PHP backend stand-in: PhpBackendServer.exe <data folder> <api key> [port]; prints the site's base address.
using System;
using System.Threading;

namespace PhpBackendServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            using (var service = new PhpBackendService(args[0], args[1], args.Length > 2 ? int.Parse(args[2]) : 0))
            {
                Console.WriteLine(service.SiteUri);
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
