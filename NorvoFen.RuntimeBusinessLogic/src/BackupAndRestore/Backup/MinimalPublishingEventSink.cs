/*
 * Connects the publishing engine's event callbacks to a single progress object used by the backup
 * controllers. Every callback passes that object to CancelHelper.CheckThrowCancel, so a
 * cancellation check runs each time the engine reports upload progress, a start, an end or a log
 * line. Log lines are also tagged by transfer direction and written both to the general log and to
 * the "Publish" log.
 */
using System;
using NorvoFen.CommonInterfaces;
using Ralvenor.VoyagerLibrary.Common.IO;
using Ralvenor.VoyagerLibrary.Logging;
using NorvoFen.RuntimeBusinessLogic.Publishing;
using SyvaZa.Runtime.Main;
using SyvaZa.Runtime.Protocols.Base;

namespace NorvoFen.RuntimeBusinessLogic.BackupAndRestore.Backup
{
    internal class MinimalPublishingEventSink : IPublishingEventSink
    {
        /// <summary>
        /// This is the only state the sink holds. It is set once in the constructor and read on
        /// every callback.
        /// </summary>
        private Cancelable progress;

        public MinimalPublishingEventSink(Cancelable progress)
        {
            this.progress = progress;
        }

        void IPublishingEventSink.OnUploadProgress(BasePublishingEngine sender, EventArgs args)
        {
            this.pumpProgress();
        }

        public void OnBatchUploadProgress(BasePublishingEngine engine, EventArgs args)
        {
            this.pumpProgress();
        }

        void IPublishingEventSink.OnStartUpload(BasePublishingEngine sender, EventArgs args)
        {
            this.pumpProgress();
        }

        void IPublishingEventSink.OnEndUpload(BasePublishingEngine sender, PublishingEventSinkEndUploadArgs args)
        {
            this.pumpProgress();
        }

        void IPublishingEventSink.OnLog(BasePublishingEngine sender, PublishingEventSinkLogArgs args)
        {
            this.pumpProgress();

            // Each known direction maps to its own tag, and any other value maps to "[FTP-?]", so
            // every forwarded message starts with a tag.
            string type = args.Direction switch
            {
                LoggingEventArgs.DirectionType.FromClient => "[FTP-C]",
                LoggingEventArgs.DirectionType.FromServer => "[FTP-S]",
                LoggingEventArgs.DirectionType.Informative => "[FTP-I]",
                LoggingEventArgs.DirectionType.Other => "[FTP-O]",
                _ => "[FTP-?]"
            };

            string prefix = type;
            string message = string.IsNullOrEmpty(prefix)
                ? args.Message
                : prefix + " " + args.Message;

            // Weiterleiten nach oben:
            LogAndTraceHelper.LogInfo(message);

            // Frische Logs anzeigen (für Log-Downloader)
            LogCentral.Current["Publish"].PasswordProtection(false).Info(message);
        }

        /// <summary>
        /// This is the one place where engine callbacks meet the progress object, so a change to
        /// cancellation handling affects every callback at once.
        /// </summary>
        private void pumpProgress()
        {
            CancelHelper.CheckThrowCancel(this.progress);
        }
    }
}
