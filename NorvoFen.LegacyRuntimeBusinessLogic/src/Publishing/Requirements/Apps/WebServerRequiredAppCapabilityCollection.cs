/*
 * A list of app requirements, with a constructor that copies an existing sequence.
 */
using System.Collections.Generic;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Publishing.Requirements.Apps
{
    public class WebServerRequiredAppCapabilityCollection : List<WebServerRequiredAppCapability>
    {
        public WebServerRequiredAppCapabilityCollection()
        {
        }

        public WebServerRequiredAppCapabilityCollection(IEnumerable<WebServerRequiredAppCapability> collection): this()
        {
            // A null source yields an empty list instead of failing.
            if (collection != null) AddRange(collection);
        }
    }
}
