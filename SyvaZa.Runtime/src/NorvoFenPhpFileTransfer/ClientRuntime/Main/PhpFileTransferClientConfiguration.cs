// Part of NorvoFenPhpFileTransfer.ClientRuntime, the product's missing PHP file transfer client assembly, written here in 025 (see README).
using System;
using System.Net;

namespace NorvoFenPhpFileTransfer.ClientRuntime.Main
{
    /// <summary>
    /// Where the PHP file transfer script is and how to reach it.
    /// </summary>
    public class PhpFileTransferClientConfiguration
    {
        /// <summary>
        /// The key that the script's configuration holds; the script refuses any other.
        /// </summary>
        public string ApiKey { get; set; }
        /// <summary>
        /// The address of the uploaded script folder, e.g. "http://www.example.com/_zppft/".
        /// </summary>
        public Uri ServerPhpBaseUri { get; set; }
        public IPhpFileTransferClientProgressNotify ProgressNotify { get; set; }
        /// <summary>
        /// The proxy to use; null uses the system's default proxy.
        /// </summary>
        public IWebProxy Proxy { get; set; }
        public bool Expect100Continue { get; set; }
    }
}
