/*
 * Bundles progress, stage and footer texts with a stage number and its total (OfStage) for
 * reporting import progress.
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Import
{
    public class ImportNotifyInfo
    {
        public string ProgressText { get; set; }
        public string StageText { get; set; }
        public int Stage { get; set; }
        public int OfStage { get; set; }
        public string FooterText { get; set; }
    }
}
