using System;

using SyvaZa.Runtime.Protocols.Base;

namespace SyvaZa.Runtime.Main {
  /// <summary>
  /// delegate for receiving logging events
  /// </summary>
  public delegate void LoggingHandler(object sender, LoggingEventArgs args);

  /// <summary>
  /// Callbacks report one upload from start through progress to end, with log messages in between.
  /// </summary>
  public interface IPublishingEventSink {
    /// <summary>
    /// Notify (provide progress) about an uploading progress
    /// </summary>
    void OnUploadProgress(BasePublishingEngine sender, EventArgs args);

    /// <summary>
    /// Notify (provide progress) about an upload events in a batch (list of) files
    /// </summary>
    void OnBatchUploadProgress(BasePublishingEngine sender, EventArgs args);

    /// <summary>
    /// Notify that the uploading began
    /// </summary>
    void OnStartUpload(BasePublishingEngine sender, EventArgs args);

    /// <summary>
    /// Notify that the uploading is over
    /// </summary>
    void OnEndUpload(BasePublishingEngine sender, PublishingEventSinkEndUploadArgs args);

    /// <summary>
    /// Log
    /// </summary>
    void OnLog(BasePublishingEngine sender, PublishingEventSinkLogArgs args);
  }
}
