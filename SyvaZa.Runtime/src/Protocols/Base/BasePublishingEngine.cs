using System;
using Rebex.Net;
using SyvaZa.Runtime.Main;

namespace SyvaZa.Runtime.Protocols.Base
{
    /// <summary>
    /// This is the base class of all publishing engines: callers configure and open it, then send,
    /// download, list and remove files and folders, and close or dispose it. Each public method
    /// hands on to the protocol's Do... method.
    /// </summary>
    public abstract class BasePublishingEngine : IDisposable
    {
        private bool _disposed;

        /// <summary>
        /// Raised for each log entry of the engine and of its protocol client.
        /// </summary>
        public event LoggingHandler Logging;

        /// <summary>
        /// Passed on as <see cref="LoggingEventArgs.UserState"/> of every log entry.
        /// </summary>
        public object LoggingUserState { get; set; }

        /// <summary>
        /// The configuration given to <see cref="Configure"/>.
        /// </summary>
        public BasePublishingConfiguration Configuration { get; protected set; }

        /// <summary>
        /// Receives upload and log notifications; may be null.
        /// </summary>
        protected IPublishingEventSink Sink { get; set; }

        public abstract void Configure(BasePublishingConfiguration configuration);

        /// <summary>
        /// The protocol client behind the engine (for example the FTP client), or null.
        /// </summary>
        public object GetImplementation() => DoGetImplementation();

        public OpenResult Open(OpenInformation information) => DoOpen(information);
        public CloseResult Close(CloseInformation information) => DoClose(information);
        public SendFileResult SendFile(SendFileInformation information) => DoSendFile(information);
        public SendFolderResult SendFolder(SendFolderInformation information) => DoSendFolder(information);
        public DownloadFolderResult DownloadFolder(DownloadFolderInformation information) => DoDownloadFolder(information);
        public DownloadFileResult DownloadFile(DownloadFileInformation information) => DoDownloadFile(information);
        public BrowseFolderChildFoldersResult BrowseFolderChildFolders(BrowseFolderChildFoldersInformation information) => DoBrowseFolderChildFolders(information);
        public RemoveFileResult RemoveFile(RemoveFileInformation information) => DoRemoveFile(information);
        public RemoveFolderResult RemoveFolder(RemoveFolderInformation information) => DoRemoveFolder(information);
        public FileExistsResult FileExists(FileExistsInformation information) => DoFileExists(information);
        public ExecuteCommandResult ExecuteCommand(ExecuteCommandInformation information) => DoExecuteCommand(information);

        protected abstract object DoGetImplementation();
        protected abstract OpenResult DoOpen(OpenInformation information);
        protected abstract CloseResult DoClose(CloseInformation information);
        protected abstract SendFileResult DoSendFile(SendFileInformation information);
        protected abstract SendFolderResult DoSendFolder(SendFolderInformation information);
        protected abstract DownloadFolderResult DoDownloadFolder(DownloadFolderInformation information);
        protected abstract DownloadFileResult DoDownloadFile(DownloadFileInformation information);
        protected abstract BrowseFolderChildFoldersResult DoBrowseFolderChildFolders(BrowseFolderChildFoldersInformation information);
        protected abstract RemoveFileResult DoRemoveFile(RemoveFileInformation information);
        protected abstract RemoveFolderResult DoRemoveFolder(RemoveFolderInformation information);
        protected abstract FileExistsResult DoFileExists(FileExistsInformation information);
        protected abstract ExecuteCommandResult DoExecuteCommand(ExecuteCommandInformation information);

        public void Dispose()
        {
            if (_disposed) return;
            _disposed = true;
            DoDispose();
        }

        /// <summary>
        /// Disposes the protocol client, which drops its connection.
        /// </summary>
        protected virtual void DoDispose()
        {
            var implementation = DoGetImplementation() as IDisposable;
            if (implementation != null) implementation.Dispose();
        }

        /// <summary>
        /// The log writer that the protocol client gets.
        /// </summary>
        protected ILogWriter CheckSetLogWriter(ILogWriter logWriter)
        {
            return logWriter;
        }

        /// <summary>
        /// Raises <see cref="Logging"/>.
        /// </summary>
        protected internal void NotifyLogging(LoggingEventArgs args)
        {
            args.UserState = LoggingUserState;
            var handler = Logging;
            if (handler != null) handler(this, args);
        }

        /// <summary>
        /// Hands a log entry to the sink, if one is set.
        /// </summary>
        protected internal void LogToSink(string message, string area, LoggingLevel level, LoggingEventArgs.DirectionType direction)
        {
            if (Sink == null) return;
            Sink.OnLog(this, new PublishingEventSinkLogArgs
            {
                Level = level,
                Direction = direction,
                Area = area,
                Message = message,
                UserState = LoggingUserState
            });
        }
    }
}
