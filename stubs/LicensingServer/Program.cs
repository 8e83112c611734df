// Starts the licensing web service stand-in: LicensingServer.exe [port]; prints the service URL.
using System;
using System.Threading;

namespace LicensingServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            using (var service = new LicensingService(args.Length > 0 ? int.Parse(args[0]) : 0))
            {
                Console.WriteLine(service.ServiceUrl);
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
