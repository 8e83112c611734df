using System;

namespace SyvaZa.Runtime.Main
{
    /// <summary>
    /// These <see cref="EventArgs"/> are passed when a logging entry is created/received and mapped to <see cref="IPublishingEpisode"/>s.
    /// </summary>
    public class PublishingEventSinkLogArgs : LoggingEventArgs
    {
        
    }
}
