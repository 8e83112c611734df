// NorvoFen.ScreenShotter's client library (see ScreenShotManager): what a caller asks a picture of.
using System.Diagnostics;

namespace NorvoFen.ScreenShotter.ClientLibrary
{
    public class ScreenShotInformation
    {
        public Stopwatch Stopwatch { get; set; }
        public string Url { get; set; }
        public string ExecutableFolderPath { get; set; }
        public string LogFolderLocation { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public int SleepSeconds { get; set; }
        public string WebView2RuntimePath { get; set; }
        public bool WantHideVerticalScrollbar { get; set; }
        public bool KeepTemporarySerializedFiles { get; set; }
    }
}
