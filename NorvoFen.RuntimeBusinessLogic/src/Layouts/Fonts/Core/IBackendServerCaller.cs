/*
 * Sends name-value pairs to a backend server and returns pairs, optionally allowed while offline;
 * it also reports online state and downloads raw bytes from a URL with a given user agent.
 */
using System;
using System.Collections.Generic;
using ZetaShortPaths;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.Properties;
using Ralvenor.VoyagerLibrary.Common;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Fonts.Core;

public interface IBackendServerCaller
{
    IEnumerable<Tuple<string,object>> CallServer(IEnumerable<Tuple<string, object>> information, bool allowOffline = false);
    
    bool IsOnline { get; }

    byte[] DirectDownloadData(string url, string userAgent);
}
