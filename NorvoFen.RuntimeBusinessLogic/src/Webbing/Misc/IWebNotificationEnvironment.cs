/*
 * Receives notice that a web project's website has been published.
 */
using NorvoFen.RuntimeBase.Localization;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Misc
{
	public interface IWebNotificationEnvironment
	{
		void NotifyWebsitePublished(WebProject webProject);
	}
}
