/*
 * A plain list of RssFeedInformation that adds no members.
 */
using System.Collections.Generic;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Rss
{
    public class RssFeedInformationCollection : List<RssFeedInformation>
    {
        
    }
}
