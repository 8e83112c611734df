/*
 * Receives publishing and published notifications, and reports an upload's size and duration.
 */
namespace NorvoFen.RuntimeBusinessLogic.Publishing;

public interface IPublishEvents
{
    void OnPublishing(PublishingEventArgs args);
    void OnPublished(PublishedEventArgs args);

    void NotifyUploaded(long fileSize, TimeSpan duration);
}
