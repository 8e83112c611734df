/*
 * Holds the progress text, the stage text, and the Stage and OfStage numbers for import progress
 * notifications.
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Import
{
	public class NotifyInfo
	{
		public NotifyInfo()
		{
		}

		public string ProgressText { get; set; }
		public string StageText { get; set; }

		public int Stage { get; set; }

		public int OfStage { get; set; }
	}
}
