// Missing class of this part, named by the project action delegates beside it (no member is called).
namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects.Actions
{
	public class BackgroundThreadActionResult
	{
	}
}
