/*
 * Lets an item receive a BatchProcessingGuard through a write-only property.
 */
namespace NorvoFen.RuntimeBusinessLogic.BatchProcessing
    {
    public interface IBatchProcessingAwareItem
        {
        BatchProcessingGuard BatchProcessingGuard
            {
            set;
            }
        }
    }
