/*
 * Pair of hooks called around publishing, each taking its own argument type.
 */
namespace NorvoFen.RuntimeBusinessLogic.Code.Publishing {
    public interface IPublishEvents {
        void OnPublishing(PublishingEventArgs args);
        void OnPublished(PublishedEventArgs args);
    }
}
