/*
 * Implements the publishing-event, GUI, progress-log and log interfaces with members that do
 * nothing, except that log, warning, error and progress text is passed to LogAndTraceHelper.
 */
using NorvoFen.CommonInterfaces;
using System;
using NorvoFen.RuntimeBusinessLogic.Publishing.Testing;
using NorvoFen.RuntimeBusinessLogic.Rendering.Supplemental;
using NorvoFen.RuntimeBase.Logging;
using Ralvenor.VoyagerLibrary.Common.IO;

namespace NorvoFen.RuntimeBusinessLogic.Publishing.ProducerHosting;

/// <summary>
/// Use this where a publishing engine needs these callbacks but there is no user interface. The
/// page and stop members have no effect, and there is never a Cancelable.
/// </summary>
internal class DummyPublishEnvironment : IPublishEvents, IRenderGui, IProgressLogTarget, ILogTarget
{
    public bool AutoBreak { set { } }
    public Cancelable? Cancelable => null;
    public int PageCount { set { } }
    public void CheckAsyncStopProcessing() { }
    public void IncPage() { }
    public void Log(string text) => LogAndTraceHelper.LogInfo(text);
    /// <summary>
    /// The level argument is dropped, so every level is written as info. The error and warning
    /// overloads below drop their level in the same way.
    /// </summary>
    public void Log(LogLevel level, string text) => LogAndTraceHelper.LogInfo(text);
    public void LogError(string text) => LogAndTraceHelper.LogError(text);
    public void LogError(LogLevel level, string text) => LogAndTraceHelper.LogError(text);
    public void LogWarning(string text) => LogAndTraceHelper.LogWarn(text);
    public void LogWarning(LogLevel level, string text) => LogAndTraceHelper.LogWarn(text);
    public void NotifyUploaded(long fileSize, System.TimeSpan duration) { }
    public void OnPublished(PublishedEventArgs args) { }
    public void OnPublishing(PublishingEventArgs args) { }
    public void SetCompleteProgressText(string text) => LogAndTraceHelper.LogInfo(text);
    public void SetProgressText(string text) => LogAndTraceHelper.LogInfo(text);
    public IProgressLogTargetUser? User { get; set; }
    public void WriteLogToFile() { }
    /// <summary>
    /// Always returns null, so callers never get an earlier message back.
    /// </summary>
    public string? GetPrevLogMessage(LogLevel level = LogLevel.Trace) => null;
}
