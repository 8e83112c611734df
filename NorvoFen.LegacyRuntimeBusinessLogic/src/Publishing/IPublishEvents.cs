/*
 * A callback pair with one method for publishing and one for published.
 */
namespace NorvoFen.LegacyRuntimeBusinessLogic.Publishing
{
    public interface IPublishEvents
    {
        void OnPublishing(PublishingEventArgs args);

        void OnPublished(PublishedEventArgs args);
    }
}
