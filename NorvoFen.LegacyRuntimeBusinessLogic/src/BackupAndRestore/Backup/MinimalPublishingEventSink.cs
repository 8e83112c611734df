/*
 * Receives FTP publishing callbacks from a publishing engine and turns each one into a
 * cancellation checkpoint by passing the Cancelable given at construction to
 * CancelHelper.CheckThrowCancel. The start, progress, batch-progress and end callbacks do nothing
 * else. Log callbacks also write the engine's message to the central log, tagged with a short
 * prefix chosen from the message direction. The Cancelable is the only state kept, so one instance
 * can serve a whole publishing run.
 */
using System;
using Ralvenor.VoyagerLibrary.Common.IO;
using Ralvenor.VoyagerLibrary.Logging;
using NorvoFen.CommonInterfaces;
using SyvaZa.Runtime.Main;
using SyvaZa.Runtime.Protocols.Base;

namespace NorvoFen.LegacyRuntimeBusinessLogic.BackupAndRestore.Backup
{
    internal class MinimalPublishingEventSink : IPublishingEventSink
    {
        private readonly Cancelable _progress;

        public MinimalPublishingEventSink(Cancelable progress)
        {
            _progress = progress;
        }

        #region publishing event sinks

        void IPublishingEventSink.OnUploadProgress(BasePublishingEngine sender, EventArgs args)
        {
            pumpProgress();
        }

        /// <summary>
        /// Public rather than explicitly implemented like the other handlers, so it can also be
        /// called through the class itself, but it still only runs the cancellation check.
        /// </summary>
        public void OnBatchUploadProgress(BasePublishingEngine engine, EventArgs args)
        {
            pumpProgress();
        }

        void IPublishingEventSink.OnStartUpload(BasePublishingEngine sender, EventArgs args)
        {
            pumpProgress();
        }

        void IPublishingEventSink.OnEndUpload(BasePublishingEngine sender, PublishingEventSinkEndUploadArgs args)
        {
            pumpProgress();
        }

        void IPublishingEventSink.OnLog(BasePublishingEngine sender, PublishingEventSinkLogArgs args)
        {
            // The check runs before any logging, so if it throws, this message is never written to
            // the log.
            pumpProgress();

            string prefix;

            // Maps the direction to a tag, e.g. FromServer gives "[FTP-S]". Any value outside the
            // four listed cases falls to "[FTP-?]", so every message gets some tag.
            switch (args.Direction)
            {
                case LoggingEventArgs.DirectionType.FromClient:
                    prefix = "[FTP-C]";
                    break;
                case LoggingEventArgs.DirectionType.Informative:
                    prefix = "[FTP-I]";
                    break;
                case LoggingEventArgs.DirectionType.Other:
                    prefix = "[FTP-O]";
                    break;
                case LoggingEventArgs.DirectionType.FromServer:
                    prefix = "[FTP-S]";
                    break;
                default:
                    prefix = "[FTP-?]";
                    break;
            }

            string logMessage;

            if (string.IsNullOrEmpty(prefix))
            {
                logMessage = args.Message;
            }
            else
            {
                // The tag and the message are joined by one space, e.g. "[FTP-C]" and the client
                // text become "[FTP-C] " followed by that text.
                logMessage = prefix + " " + args.Message;
            }

            LogCentral.Current.LogInfo(logMessage);
        }

        #endregion

        private void pumpProgress()
        {
            CancelHelper.CheckThrowCancel(_progress, null);
        }
    }
}
