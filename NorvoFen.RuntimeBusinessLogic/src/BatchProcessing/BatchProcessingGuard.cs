namespace NorvoFen.RuntimeBusinessLogic.BatchProcessing
    {
    /// <summary>
    /// Handed to each item of a batch by whoever drives the batch; tells the item whether it is
    /// the first or the last one, so work done once per batch runs only there.
    /// </summary>
    public class BatchProcessingGuard
        {
        public bool IsActive { get; set; }

        public bool IsProcessingFirstItem { get; set; }

        public bool IsProcessingLastItem { get; set; }
        }
    }
