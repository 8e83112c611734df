namespace NorvoFen.RuntimeBusinessLogic.Rendering.Rss
{
    using System.Collections.Generic;

    /// <summary>
    ///  Eine Collection von RssFeedInformation-Objekten.
    /// </summary>
    public class RssFeedInformationCollection : List<RssFeedInformation>
    {
        /// <summary>
        ///  Initializes a new instance of the <see cref="RssFeedInformationCollection" /> class.
        /// </summary>
        public RssFeedInformationCollection()
        {
            // Nothing to do
        }
    }
}
