/*
 * Holds a local file path registered under a key, with a sender hash code and optional extra
 * headers; MyHttpModule uses only its LocalFilePath.
 */
namespace NorvoFen.RuntimeGui.ExtendedWebServer
{
    using System.Collections.Generic;

    #region Using Directives

    #endregion

    internal class LocalFileInfo
    {
        public LocalFileInfo()
        {
        }

        #region Properties

        public int SenderHashCode { get; set; }

        public string Key { get; set; }

        public string LocalFilePath { get; set; }

        public Dictionary<string, string> AdditionalHeaders { get; set; }

        #endregion
    }
}
