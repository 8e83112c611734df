/*
 * Provides a headless environment for RenderEngine. It implements the progress, GUI, log and
 * render-GUI interfaces by ignoring progress text, page counts and file logging, and by sending
 * every log message to LogCentral.Current. Its one effect on control flow is
 * IProgressLogTarget.CheckAsyncStopProcessing, which checks the Cancelable given to the
 * constructor. The IGuiServices version of that method does nothing.
 */
using NorvoFen.CommonInterfaces;
using NorvoFen.LegacyRuntimeBase.Logging;
using NorvoFen.LegacyRuntimeBusinessLogic.Gui;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering;
using Ralvenor.VoyagerLibrary.Common.IO;
using Ralvenor.VoyagerLibrary.Logging;

namespace NorvoFen.LegacyRuntimeBusinessLogic.BuildPublish.Build
{
    internal class HelperRenderGuiEnvironment : IProgressLogTarget, IGuiServices, ILogTarget, ILogTargetSimple, IRenderGui
    {
        private readonly Cancelable _cancelable;

        public HelperRenderGuiEnvironment(Cancelable cancelable)
        {
            _cancelable = cancelable;
        }

        #region IGuiServices Members

        IExceptionHandler IGuiServices.ExceptionHandler
        {
            // Callers get no exception handler from this environment.
            get { return null; }
        }

        void IGuiServices.CheckAsyncStopProcessing()
        {
        }

        int IRenderGui.PageCount
        {
            set
            {
            }
        }

        void IRenderGui.IncPage()
        {
        }

        #endregion

        #region IProgressLogTarget Members

        /// <summary>
        /// This is the hook through which a running render can be cancelled.
        /// </summary>
        void IProgressLogTarget.CheckAsyncStopProcessing()
        {
            CancelHelper.CheckThrowCancel(_cancelable);
        }

        void IProgressLogTarget.SetProgressText(string text)
        {
        }

        void IProgressLogTarget.SetCompleteProgressText(string text)
        {
        }

        /// <summary>
        /// The getter always returns null, and values set are discarded.
        /// </summary>
        IProgressLogTargetUser IProgressLogTarget.User
        {
            get { return null; }
            set
            {
            }
        }

        #endregion

        #region ILogTarget Members

        bool ILogTarget.AutoBreak
        {
            set { }
        }

        /// <summary>
        /// Errors, warnings and info messages map onto the matching LogCentral level; the explicit
        /// interface versions below follow the same mapping.
        /// </summary>
        public void LogError(string text)
        {
            LogCentral.Current.LogError(text);
        }

        public void LogWarning(string text)
        {
            LogCentral.Current.LogWarn(text);
        }

        void ILogTargetSimple.LogWarning(string text)
        {
            LogCentral.Current.LogWarn(text);
        }

        /// <summary>
        /// The level argument is ignored here, so every message passed through this overload is
        /// logged as info.
        /// </summary>
        void ILogTarget.Log(LogLevel level, string text)
        {
            LogCentral.Current.LogInfo(text);
        }

        void ILogTarget.LogError(LogLevel level, string text)
        {
            LogCentral.Current.LogError(text);
        }

        void ILogTarget.LogWarning(LogLevel level, string text)
        {
            LogCentral.Current.LogWarn(text);
        }

        void ILogTarget.WriteLogToFile()
        {
        }

        /// <summary>
        /// No log history is kept, so there is never a previous message to return.
        /// </summary>
        string ILogTarget.GetPrevLogMessage(LogLevel level) => null;

        public void Log(string text)
        {
            LogCentral.Current.LogInfo(text);
        }

        void ILogTargetSimple.LogError(string text)
        {
            LogCentral.Current.LogError(text);
        }

        #endregion
    }
}
