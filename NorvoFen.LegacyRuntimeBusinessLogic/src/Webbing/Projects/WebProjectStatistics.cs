// Missing class of this part, named by WebProject.Statistics (no member of it is called).
namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects
{
	public class WebProjectStatistics
	{
		public WebProjectStatistics(WebProject webProject)
		{
		}
	}
}
