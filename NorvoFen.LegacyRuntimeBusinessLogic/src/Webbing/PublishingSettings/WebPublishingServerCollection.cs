using System.Collections.Generic;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PublishingSettings
{
    public class WebPublishingServerCollection
        : List<WebPublishingServer>
    {
        /// <summary>
        /// Checks if any of the websiteviews have connectionsettings of the given type.
        /// </summary>
        /// <param name="type">The type whose presence is to check for.</param>
        /// <returns>True if at least one websiteview have the type in question.</returns>
        public bool HasAnyOfType(WebPublishingProtocolType type)
        {
            // Stops at the first server using the given protocol; an empty list returns false.
            for (int i = 0; i < Count; i++)
            {
                if (this[i].WebPublishingProtocol == type)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
