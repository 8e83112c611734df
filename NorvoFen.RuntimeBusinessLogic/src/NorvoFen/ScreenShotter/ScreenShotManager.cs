// NorvoFen.ScreenShotter's client library (its page-picture program is not in the repository): the picture of a web
// page is taken by 005's ImagePrintingManager, through the print program in ExecutableFolderPath.
using System;
using NorvoFen.Printing.ClientLibrary;

namespace NorvoFen.ScreenShotter.ClientLibrary
{
    public static class ScreenShotManager
    {
        public static ScreenShotResult GenerateScreenShot(ScreenShotInformation information, Action<string> log)
        {
            log?.Invoke($"Taking a picture of '{information.Url}'.");
            var result = ImagePrintingManager.ExecutePrintSynchronously(new ImagePrintingInformation
            {
                Url = information.Url,
                ExecutableFolderPath = information.ExecutableFolderPath,
                BrowserWidthPixel = information.Width,
                BrowserHeightPixel = information.Height,
                SleepSeconds = information.SleepSeconds,
                LogFolderLocation = information.LogFolderLocation,
                KeepTemporarySerializedFiles = information.KeepTemporarySerializedFiles
            });
            return new ScreenShotResult { TemporaryImageFilePath = result.TemporaryImageFilePath };
        }
    }
}
