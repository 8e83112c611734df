using System;
using System.Collections.Generic;
using System.Diagnostics;
using NorvoFen.CommonInterfaces;
using Xunit;

namespace NorvoFen.Tests.CommonInterfaces
{
    public class LogAndTraceHelperTests
    {
        private sealed class RecordingListener : TraceListener
        {
            public readonly List<Tuple<TraceEventType, string>> Events = new List<Tuple<TraceEventType, string>>();

            public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id, string message)
            {
                lock (Events)
                {
                    Events.Add(Tuple.Create(eventType, message));
                }
            }

            public override void Write(string message)
            {
            }

            public override void WriteLine(string message)
            {
            }
        }

        [Fact]
        public void MessagesReachTheListenerThatTheHostRegistered()
        {
            var marker = Guid.NewGuid().ToString("N");
            var listener = new RecordingListener();
            Trace.Listeners.Add(listener);
            try
            {
                LogAndTraceHelper.LogInfo($"Loading {marker} {{0}}.");
                $"Preparing shop {marker}.".LogInfo();
                LogAndTraceHelper.LogWarn(new InvalidOperationException("Password " + marker), "Ignoring exception.");
                new TimeoutException(marker).LogWarn();
                LogAndTraceHelper.LogError(new ArgumentException(marker));
            }
            finally
            {
                Trace.Listeners.Remove(listener);
            }

            var ours = listener.Events.FindAll(e => e.Item2.Contains(marker));
            Assert.Equal(5, ours.Count);
            Assert.Equal(TraceEventType.Information, ours[0].Item1);
            Assert.Equal($"Loading {marker} {{0}}.", ours[0].Item2);
            Assert.Equal(TraceEventType.Information, ours[1].Item1);
            Assert.Equal(TraceEventType.Warning, ours[2].Item1);
            Assert.StartsWith("Ignoring exception." + Environment.NewLine + "System.InvalidOperationException: Password " + marker, ours[2].Item2);
            Assert.Equal(TraceEventType.Warning, ours[3].Item1);
            Assert.Contains("System.TimeoutException", ours[3].Item2);
            Assert.Equal(TraceEventType.Error, ours[4].Item1);
            Assert.Contains("System.ArgumentException", ours[4].Item2);
        }
    }
}
