// The project's own state of a batch operation over several items, handed to each item (IBatchProcessingAwareItem): while it is active, items store their shared work only at the first or last item.
namespace NorvoFen.LegacyRuntimeBusinessLogic.BatchProcessing
{
	public class BatchProcessingGuard
	{
		public bool IsActive { get; set; }

		public bool IsProcessingFirstItem { get; set; }

		public bool IsProcessingLastItem { get; set; }
	}
}
