/*
 * A list of required app capabilities whose copy constructor accepts null.
 */
using System.Collections.Generic;

namespace NorvoFen.RuntimeBusinessLogic.Publishing.Requirements.Apps
{
	public class WebServerRequiredAppCapabilityCollection : List<WebServerRequiredAppCapability>
	{
		public WebServerRequiredAppCapabilityCollection()
		{
		}

		public WebServerRequiredAppCapabilityCollection(IEnumerable<WebServerRequiredAppCapability> collection)
		{
			// A null source leaves the list empty instead of throwing.
			if (collection != null)
			{
				AddRange(collection);
			}
		}
	}
}
