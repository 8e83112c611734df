/*
 * Lets a batch-processing guard be handed to an item through a set-only property.
 */
namespace NorvoFen.LegacyRuntimeBusinessLogic.BatchProcessing
{
    public interface IBatchProcessingAwareItem
    {                
        BatchProcessingGuard BatchProcessingGuard
        {
            set;
        }
    }
}
