/*
 * Lets an item carry a batch-processing guard and report whether batch processing is under way.
 */
namespace NorvoFen.RuntimeBusinessLogic.Code.Model.BatchProcessing {
    public interface IBatchProcessingAwareItem {
        BatchProcessingGuard BatchProcessingGuard { get; set; }
        bool IsBatchProcessing { get; }
    }
}
