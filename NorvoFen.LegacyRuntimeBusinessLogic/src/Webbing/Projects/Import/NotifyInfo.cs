// Missing class of this part, written from its callers: progress data of a website import.
namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects.Import
{
	/// <summary>
	/// Progress data for an import, with Stage counted against OfStage.
	/// </summary>
	public class NotifyInfo
	{
		public string ProgressText { get; set; }
		public string StageText { get; set; }
		public int Stage { get; set; }
		public int OfStage { get; set; }
	}
}
