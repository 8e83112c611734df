// Stand-in for NorvoFen.ScreenShotter's client library, which drives a browser engine program (WebView2) to take a
// picture of a web page; no such engine runs here, so no picture is taken and the result names no file.
using System;

namespace NorvoFen.ScreenShotter.ClientLibrary
{
    public static class ScreenShotManager
    {
        public static ScreenShotResult GenerateScreenShot(ScreenShotInformation information, Action<string> log)
        {
            log?.Invoke($"No screenshot engine is available; no picture of '{information?.Url}' was taken.");
            return new ScreenShotResult();
        }
    }
}
