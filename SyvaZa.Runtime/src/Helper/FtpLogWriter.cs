using System;
using Rebex.Net;
using SyvaZa.Runtime.Main;
using SyvaZa.Runtime.Protocols.Base;

namespace SyvaZa.Runtime.Helper
{
    /// <summary>
    /// Passes the log lines of an FTP or SFTP client on to its engine's logging listeners and sink.
    /// </summary>
    internal class FtpLogWriter : ILogWriter
    {
        private readonly BasePublishingEngine _engine;

        public FtpLogWriter(BasePublishingEngine engine)
        {
            _engine = engine;
            Level = LogLevel.Info;
        }

        public LogLevel Level { get; set; }

        public void Write(LogLevel level, Type objectType, int objectId, string area, string message)
        {
            // Commands come from the client ("> "), replies from the server ("< ").
            var direction = message.StartsWith(">") ? LoggingEventArgs.DirectionType.FromClient :
                message.StartsWith("<") ? LoggingEventArgs.DirectionType.FromServer : LoggingEventArgs.DirectionType.Informative;
            _engine.NotifyLogging(new LoggingEventArgs((LoggingLevel)level, direction, area, message));
            _engine.LogToSink(message, area, (LoggingLevel)level, direction);
        }

        public void Write(LogLevel level, Type objectType, int objectId, string area, string message, byte[] buffer, int offset, int length)
        {
            Write(level, objectType, objectId, area, message);
        }
    }
}
