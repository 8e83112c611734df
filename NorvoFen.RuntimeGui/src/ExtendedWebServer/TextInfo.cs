/*
 * Holds an HTML text registered under a key, with a sender hash code and optional extra headers;
 * MyHttpModule sends its Html.
 */
namespace NorvoFen.RuntimeGui.ExtendedWebServer
{
    using System.Collections.Generic;

    #region Using Directives

    #endregion

    internal class TextInfo
    {
        #region Properties

        public int SenderHashCode { get; set; }

        public string Key { get; set; }

        public string Html { get; set; }

        public Dictionary<string, string> AdditionalHeaders { get; set; }

        #endregion
    }
}
