namespace NorvoFen.RuntimeGui.ExtendedWebServer
{
    #region Using Directives

    #endregion

    /// <summary>
    /// Maps a URL path, after its end is cleaned, to a local file. The file must still exist when
    /// the request arrives.
    /// </summary>
    internal class UrlMapInfo
    {
        public UrlMapInfo()
        {
        }

        #region Properties

        /// <summary>
        /// Dies ist die URL, die als Absolut-URL im Browser steht, 
        /// z.B. index.html.
        /// </summary>
        public string AbsoluteUrl { get; set; }

        /// <summary>
        /// Der lokale Zugriffspfad im Dateisystem.
        /// </summary>
        public string LocalFilePath { get; set; }

        #endregion
    }
}
