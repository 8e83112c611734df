// Starts the PHP file transfer script stand-in: PhpFileTransferServer.exe <root folder> <api key> [port].
using System;
using System.Threading;

namespace PhpFileTransferServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            using (var service = new PhpFileTransferService(args[0], args[1], args.Length > 2 ? int.Parse(args[2]) : 0))
            {
                Console.WriteLine(service.ScriptUri);
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
