/*
 * Wraps the WebUser it is created for, exposed through a read-only User property.
 */
using Ralvenor.VoyagerLibrary.Common;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.UserManagement
{
	public class WebUserSettings
	{
		internal WebUserSettings(WebUser user)
		{
			User = user;
		}

		public WebUser User { get; private set; }
	}
}
